/*
 * Extends the acl_roles description and sets the names of the modified and created timestamp
 * columns.
 */
using System;
using OBVITIX.Acl.Models.Base;

namespace OBVITIX.Acl.Models
{
	[Serializable]
	public class AclRolesProperty : AclRolesTableProperty
	{
		public AclRolesProperty() : base()
		{
			ModifiedAtField = "modified_at";
			CreatedAtField = "created_at";
		}
	}
}
