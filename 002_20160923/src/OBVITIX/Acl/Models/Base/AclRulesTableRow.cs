/*
 * Holds one ACL rule row, the link between a resource id and a role id with four allow_* integer
 * columns. It moves those columns between this object and database results. The pattern matches
 * the role row: typed properties, SetValue and GetValue keyed by snake_case column name, and Map
 * overloads for a DataRow, an alias-prefixed DataRow, or a positional IDataReader. Every Map
 * overload clears IsNew. CopyFrom and Clone copy the columns together with the IsNew, IsModified
 * and IsDeleted flags.
 */
using System.Data;
using System;
using OBVITIX.Util;
using OBVITIX.Models;
using System.Xml.Serialization;

namespace OBVITIX.Acl.Models.Base
{
	/**
	//ACL访问控制权限声明
	 */	
	[Serializable]
	public class AclRulesTableRow : Entity, ICloneable 
	{
		protected int _id;
		protected int _resourceId;
		protected int _roleId;
		/// <summary>
		/// The allow columns are meant to hold 0 or 1 because AclRulesEntity.privilege multiplies
		/// them by bit weights. An allowRead of 2, for example, would come out as 4, the update
		/// bit.
		/// </summary>
		protected int _allowCreate;
		protected int _allowRead;
		protected int _allowUpdate;
		protected int _allowDelete;
		protected string _description;
		protected int _deleted;
		/// <summary>
		/// The timestamps are typed as object and filled through DateUtil.DateValue when mapped or
		/// set by name.
		/// </summary>
		protected object _createdAt;
		protected object _modifiedAt;

		public int id
		{
			get { return _id; }
			set { _id = (value); }
		}
		public int resourceId
		{
			get { return _resourceId; }
			set { _resourceId = (value); }
		}
		public int roleId
		{
			get { return _roleId; }
			set { _roleId = (value); }
		}
		public int allowCreate
		{
			get { return _allowCreate; }
			set { _allowCreate = (value); }
		}
		public int allowRead
		{
			get { return _allowRead; }
			set { _allowRead = (value); }
		}
		public int allowUpdate
		{
			get { return _allowUpdate; }
			set { _allowUpdate = (value); }
		}
		public int allowDelete
		{
			get { return _allowDelete; }
			set { _allowDelete = (value); }
		}
		public string description
		{
			get { return _description; }
			set { _description = (value); }
		}
		public int deleted
		{
			get { return _deleted; }
			set { _deleted = (value); }
		}
		public object createdAt
		{
			get { return _createdAt; }
			set { _createdAt = (value); }
		}
		public object modifiedAt
		{
			get { return _modifiedAt; }
			set { _modifiedAt = (value); }
		}

		///<summary>
		///初始化对象
		///</summary>
		public AclRulesTableRow()
		{
			// A new rule starts with every allow column at 0, so it grants no privileges until
			// they are set.
			_id = 0;
			_resourceId = 0;
			_roleId = 0;
			_allowCreate = 0;
			_allowRead = 0;
			_allowUpdate = 0;
			_allowDelete = 0;
			_description = "";
			_deleted = 0;
			_createdAt = null;
			_modifiedAt = null;
		}
		
		///<summary>
		///SetValue
		///</summary>
	    public override void SetValue(string name, object value)
		{
			// Keys are column names such as allow_read, not property names. An unrecognised name
			// changes nothing and raises no error.
			if(name == "id")
			{
				_id = NumberUtil.Value<int>(value);				
			}
			else if(name == "resource_id")
			{
				_resourceId = NumberUtil.Value<int>(value);				
			}
			else if(name == "role_id")
			{
				_roleId = NumberUtil.Value<int>(value);				
			}
			else if(name == "allow_create")
			{
				_allowCreate = NumberUtil.Value<int>(value);				
			}
			else if(name == "allow_read")
			{
				_allowRead = NumberUtil.Value<int>(value);				
			}
			else if(name == "allow_update")
			{
				_allowUpdate = NumberUtil.Value<int>(value);				
			}
			else if(name == "allow_delete")
			{
				_allowDelete = NumberUtil.Value<int>(value);				
			}
			else if(name == "description")
			{
				_description = StringUtil.StringValue(value);				
			}
			else if(name == "deleted")
			{
				_deleted = NumberUtil.Value<int>(value);				
			}
			else if(name == "created_at")
			{
				_createdAt = DateUtil.DateValue(value);				
			}
			else if(name == "modified_at")
			{
				_modifiedAt = DateUtil.DateValue(value);				
			}
		}

		///<summary>
		///按照属性名称获取属性值
		///</summary>
		public override object GetValue(string name)
		{
			// Int columns come back boxed. An unknown name returns null, the same result as a null
			// timestamp.
			if(name == "id")
				return _id;
			if(name == "resource_id")
				return _resourceId;
			if(name == "role_id")
				return _roleId;
			if(name == "allow_create")
				return _allowCreate;
			if(name == "allow_read")
				return _allowRead;
			if(name == "allow_update")
				return _allowUpdate;
			if(name == "allow_delete")
				return _allowDelete;
			if(name == "description")
				return _description;
			if(name == "deleted")
				return _deleted;
			if(name == "created_at")
				return _createdAt;
			if(name == "modified_at")
				return _modifiedAt;

			return null;
		}
		
		///<summary>
		///Clone a object
		///</summary>
		public virtual object Clone()
		{
			// Always builds this base type. AclRulesEntity overrides Clone so that a copy keeps
			// its derived type and names.
			AclRulesTableRow ret = new AclRulesTableRow();
			ret.CopyFrom(this);
			return ret;
		}

		///<summary>
		///Copy from source
		///</summary>
		public virtual void CopyFrom(AclRulesTableRow source)
		{
			id = source.id;
			resourceId = source.resourceId;
			roleId = source.roleId;
			allowCreate = source.allowCreate;
			allowRead = source.allowRead;
			allowUpdate = source.allowUpdate;
			allowDelete = source.allowDelete;
			description = source.description;
			deleted = source.deleted;
			createdAt = source.createdAt;
			modifiedAt = source.modifiedAt;

			// The persistence flags are copied too, so a copy is treated the same way as its
			// source when saved.
			IsNew = source.IsNew;
			IsModified = source.IsModified;
			IsDeleted = source.IsDeleted;
		}

		///<summary>
		///从DataRow映射数据
		///</summary>
		public override void Map(DataRow row)
		{
			// Only columns present in the row are read and the rest keep their values, so a select
			// of a few columns updates just those.
			DataColumnCollection columns = row.Table.Columns;			
			if(columns.Contains("id"))
			{
				_id = NumberUtil.Value<int>(row["id"]);
			}			
			if(columns.Contains("resource_id"))
			{
				_resourceId = NumberUtil.Value<int>(row["resource_id"]);
			}			
			if(columns.Contains("role_id"))
			{
				_roleId = NumberUtil.Value<int>(row["role_id"]);
			}			
			if(columns.Contains("allow_create"))
			{
				_allowCreate = NumberUtil.Value<int>(row["allow_create"]);
			}			
			if(columns.Contains("allow_read"))
			{
				_allowRead = NumberUtil.Value<int>(row["allow_read"]);
			}			
			if(columns.Contains("allow_update"))
			{
				_allowUpdate = NumberUtil.Value<int>(row["allow_update"]);
			}			
			if(columns.Contains("allow_delete"))
			{
				_allowDelete = NumberUtil.Value<int>(row["allow_delete"]);
			}			
			if(columns.Contains("description"))
			{
				_description = StringUtil.StringValue(row["description"]);
			}			
			if(columns.Contains("deleted"))
			{
				_deleted = NumberUtil.Value<int>(row["deleted"]);
			}			
			if(columns.Contains("created_at"))
			{
				_createdAt = DateUtil.DateValue(row["created_at"]);				
			}			
			if(columns.Contains("modified_at"))
			{
				_modifiedAt = DateUtil.DateValue(row["modified_at"]);				
			}			
			// A mapped object came from stored data, so it is no longer treated as new.
			IsNew = false;
		}

		///<summary>
		///从DataRow映射数据（带别名前缀）
		///</summary>
		public override void Map(DataRow row, string alias)
		{
			DataColumnCollection columns = row.Table.Columns;			

			// Columns are looked up as alias + "__" + column, so alias "rule" reads rule__role_id
			// and so on, which lets several entities share one joined row.
			if(columns.Contains(alias + "__id"))
			{
				_id = NumberUtil.Value<int>(row[alias + "__id"]);
			}			

			if(columns.Contains(alias + "__resource_id"))
			{
				_resourceId = NumberUtil.Value<int>(row[alias + "__resource_id"]);
			}			

			if(columns.Contains(alias + "__role_id"))
			{
				_roleId = NumberUtil.Value<int>(row[alias + "__role_id"]);
			}			

			if(columns.Contains(alias + "__allow_create"))
			{
				_allowCreate = NumberUtil.Value<int>(row[alias + "__allow_create"]);
			}			

			if(columns.Contains(alias + "__allow_read"))
			{
				_allowRead = NumberUtil.Value<int>(row[alias + "__allow_read"]);
			}			

			if(columns.Contains(alias + "__allow_update"))
			{
				_allowUpdate = NumberUtil.Value<int>(row[alias + "__allow_update"]);
			}			

			if(columns.Contains(alias + "__allow_delete"))
			{
				_allowDelete = NumberUtil.Value<int>(row[alias + "__allow_delete"]);
			}			

			if(columns.Contains(alias + "__description"))
			{
				_description = StringUtil.StringValue(row[alias + "__description"]);
			}			

			if(columns.Contains(alias + "__deleted"))
			{
				_deleted = NumberUtil.Value<int>(row[alias + "__deleted"]);
			}			

			if(columns.Contains(alias + "__created_at"))
			{
				_createdAt = DateUtil.DateValue(row[alias + "__created_at"]);				
			}			

			if(columns.Contains(alias + "__modified_at"))
			{
				_modifiedAt = DateUtil.DateValue(row[alias + "__modified_at"]);				
			}			

			IsNew = false;
		}
		
		///<summary>
		///从db.read()映射数据
		///</summary>
		public override void Map(IDataReader reader)
		{
			// Reads by position with no column checks. The order must equal the table order listed
			// by AclRulesTableProperty.Fields, from id at 0 to modified_at at 10.
			_id = NumberUtil.Value<int>(reader[0]);
			_resourceId = NumberUtil.Value<int>(reader[1]);
			_roleId = NumberUtil.Value<int>(reader[2]);
			_allowCreate = NumberUtil.Value<int>(reader[3]);
			_allowRead = NumberUtil.Value<int>(reader[4]);
			_allowUpdate = NumberUtil.Value<int>(reader[5]);
			_allowDelete = NumberUtil.Value<int>(reader[6]);
			_description = StringUtil.StringValue(reader[7]);
			_deleted = NumberUtil.Value<int>(reader[8]);
			_createdAt = DateUtil.DateValue(reader[9]);
			_modifiedAt = DateUtil.DateValue(reader[10]);

			// A row read from a reader is treated as existing data, just as with the DataRow
			// overloads.
			IsNew = false;
		}
	}
}
