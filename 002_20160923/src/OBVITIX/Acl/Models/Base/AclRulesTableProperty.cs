/*
 * Describes the acl_rules table's columns as FieldProperty metadata. The constructor sets the
 * entity name and the two timestamp column names, then builds one FieldProperty per column. Fields
 * yields all eleven in table order and PrimaryKeys yields only id.
 */
using System.Collections;
using OBVITIX.Models;
using OBVITIX.Util;
using System;
using System.Collections.Generic;

using OBVITIX.FieldProperties;

namespace OBVITIX.Acl.Models.Base
{
	/**
	//ACL访问控制权限声明 
	 */	
	[Serializable]
	public class AclRulesTableProperty : EntityProperty
	{
		/// <summary>
		/// These are public fields filled once by the constructor. They stay null until it has run.
		/// </summary>
		public FieldProperty id;
		public FieldProperty resourceId;
		public FieldProperty roleId;
		public FieldProperty allowCreate;
		public FieldProperty allowRead;
		public FieldProperty allowUpdate;
		public FieldProperty allowDelete;
		public FieldProperty description;
		public FieldProperty deleted;
		public FieldProperty createdAt;
		public FieldProperty modifiedAt;



		///<summary>
		///所有属性  
		///</summary>
		public override IEnumerable<FieldProperty> Fields()
		{
			// The yield order matches the positional order that AclRulesTableRow.Map(IDataReader)
			// reads.
			yield return id;
			yield return resourceId;
			yield return roleId;
			yield return allowCreate;
			yield return allowRead;
			yield return allowUpdate;
			yield return allowDelete;
			yield return description;
			yield return deleted;
			yield return createdAt;
			yield return modifiedAt;			
		}


		///<summary>
		///主键 
		///</summary>
		public override IEnumerable<FieldProperty> PrimaryKeys()
		{
		    // The key is the single id column.
		    yield return id;

		}


		///<summary>
		///实体名称，可用增减的形式以供映射到不同的表
		///</summary>
		public AclRulesTableProperty()
		{
		    // EntityName holds the table name, and every FieldProperty below repeats the same
		    // name.
		    EntityName = "acl_rules";
		    ModifiedAtField = "modified_at";
		    CreatedAtField = "created_at";
		    
			// Each call passes the type name, table, column name and bracketed column name,
			// followed by numeric and flag arguments. Only id passes true as the final argument.
			id = FieldProperty.NewInstance("int","acl_rules","id","[id]",4,10,0,false,0,true);
			resourceId = FieldProperty.NewInstance("int","acl_rules","resource_id","[resource_id]",4,10,0,false,0,false);
			roleId = FieldProperty.NewInstance("int","acl_rules","role_id","[role_id]",4,10,0,false,0,false);
			allowCreate = FieldProperty.NewInstance("int","acl_rules","allow_create","[allow_create]",4,10,0,false,0,false);
			allowRead = FieldProperty.NewInstance("int","acl_rules","allow_read","[allow_read]",4,10,0,false,0,false);
			allowUpdate = FieldProperty.NewInstance("int","acl_rules","allow_update","[allow_update]",4,10,0,false,0,false);
			allowDelete = FieldProperty.NewInstance("int","acl_rules","allow_delete","[allow_delete]",4,10,0,false,0,false);
			// The one varchar column, sized 255. It passes true where the int columns pass false,
			// and "" instead of 0.
			description = FieldProperty.NewInstance("varchar","acl_rules","description","[description]",255,255,0,true,"",false);
			deleted = FieldProperty.NewInstance("int","acl_rules","deleted","[deleted]",4,10,0,false,0,false);
			// The two datetime columns pass true in the same position as description, with null in
			// place of a number.
			createdAt = FieldProperty.NewInstance("datetime","acl_rules","created_at","[created_at]",16,23,3,true,null,false);
			modifiedAt = FieldProperty.NewInstance("datetime","acl_rules","modified_at","[modified_at]",16,23,3,true,null,false);
		}
	}
}
