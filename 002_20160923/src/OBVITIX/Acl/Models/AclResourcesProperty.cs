/*
 * Resource table properties that set the modification and creation timestamp columns to
 * modified_at and created_at.
 */
using System;
using OBVITIX.FieldProperties;
using OBVITIX.Database;
using OBVITIX.Models;
using OBVITIX.Acl.Models.Base;

namespace OBVITIX.Acl.Models
{
    [Serializable]
    public class AclResourcesProperty : AclResourcesTableProperty
    {
		public AclResourcesProperty() : base()
		{
			ModifiedAtField	= "modified_at";
			CreatedAtField	= "created_at";
		}
	}
}
