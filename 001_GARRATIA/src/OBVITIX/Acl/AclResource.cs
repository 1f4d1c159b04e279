/*
 * Serializable TreeNode marked as an IAclResource; __TypeName reports the runtime type's full name
 * and discards any assigned value.
 */
using System;

using OBVITIX.Models;

namespace OBVITIX.Acl
{
	[Serializable()]
	public class AclResource : TreeNode, IAclResource
	{
        public string __TypeName
        {
            get { return this.GetType().FullName; }
            set { }
        }
        public AclResource(): base()
		{
		}
	}
}
