/*
 * Describes the acl_roles table for the data layer: the table name, the created and modified
 * timestamp columns, and one FieldProperty for each column. Fields yields the eight columns in
 * table order, and PrimaryKeys yields only id.
 */
using System;
using System.Collections.Generic;
using OBVITIX.FieldProperties;
using OBVITIX.Models;

namespace OBVITIX.Acl.Models.Base
{
	[Serializable]
	public class AclRolesTableProperty : EntityProperty
	{
		public FieldProperty id;
		public FieldProperty name;
		public FieldProperty leftSide;
		public FieldProperty rightSide;
		public FieldProperty description;
		public FieldProperty deleted;
		public FieldProperty createdAt;
		public FieldProperty modifiedAt;

		public AclRolesTableProperty() : base()
		{
			EntityName = "acl_roles";
			ModifiedAtField = "modified_at";
			CreatedAtField = "created_at";

			// Each column is given its SQL type, table, column name and bracket-quoted name,
			// followed by size and default settings. id is the only column whose last argument is
			// true, and it is also the only primary key.
			id = FieldProperty.NewInstance("int", "acl_roles", "id", "[id]", 4, 10, 0, false, 0, true);
			name = FieldProperty.NewInstance("varchar", "acl_roles", "name", "[name]", 100, 100, 0, false, "", false);
			leftSide = FieldProperty.NewInstance("int", "acl_roles", "left_side", "[left_side]", 4, 10, 0, true, null, false);
			rightSide = FieldProperty.NewInstance("int", "acl_roles", "right_side", "[right_side]", 4, 10, 0, true, null, false);
			description = FieldProperty.NewInstance("varchar", "acl_roles", "description", "[description]", 500, 500, 0, true, "", false);
			deleted = FieldProperty.NewInstance("int", "acl_roles", "deleted", "[deleted]", 4, 10, 0, false, 0, false);
			createdAt = FieldProperty.NewInstance("datetime", "acl_roles", "created_at", "[created_at]", 16, 23, 3, true, null, false);
			modifiedAt = FieldProperty.NewInstance("datetime", "acl_roles", "modified_at", "[modified_at]", 16, 23, 3, true, null, false);
		}

		public override IEnumerable<FieldProperty> Fields()
		{
			yield return id;
			yield return name;
			yield return leftSide;
			yield return rightSide;
			yield return description;
			yield return deleted;
			yield return createdAt;
			yield return modifiedAt;
		}

		public override IEnumerable<FieldProperty> PrimaryKeys()
		{
			yield return id;
		}
	}
}
