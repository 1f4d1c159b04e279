/*
 * Rule field metadata whose constructor sets the modified_at and created_at column names again, to
 * the same values the base constructor assigns.
 */
using System;
using OBVITIX.Models;
using OBVITIX.Util;
using OBVITIX.Acl.Models.Base;

namespace OBVITIX.Acl.Models
{
	/**
	// ACL访问控制规则 
	 */
	[Serializable]
	public class AclRulesProperty : AclRulesTableProperty
	{		
		///<summary>
		///实体名称，可用增减的形式以供映射到不同的表
		///</summary>
		public AclRulesProperty()
		{
		    ModifiedAtField = "modified_at";
		    CreatedAtField = "created_at";
		}
	}
}
