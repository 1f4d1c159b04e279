/*
 * Extends an ACL rule row with resource and role names read from joined columns. It presents the
 * four allow_* integer columns as one AclPrivilege flag value. The privilege getter packs the
 * columns into bits and the setter unpacks them. allow, deny, isAllowed and isDenied all go
 * through that property, so every change lands in the stored columns.
 */
using System;
using System.Data;
using OBVITIX.Models;
using OBVITIX.Util;
using System.Xml.Serialization;

using OBVITIX.Acl.Models.Base;

namespace OBVITIX.Acl.Models
{
	[Serializable]
	public class AclRulesEntity : AclRulesTableRow, ICloneable , IAclRule , ITypedSerializable
	{
		public AclRulesEntity()
		{
		}

		///<summary>
		///Clone a object
		///</summary>
		public override object Clone()
		{
			AclRulesEntity ret = new AclRulesEntity();
			ret.CopyFrom(this);
			return ret;
		}

		///<summary>
		///Copy from source
		///</summary>
		public virtual void CopyFrom(AclRulesEntity source)
		{
			// The base copy covers the table columns and state flags. The two names live only in
			// this class, so they are copied here.
			base.CopyFrom(source);
			resourceName = source.resourceName;
			roleName = source.roleName;
		}
		
		// IAclRule interface
		public AclPrivilege privilege
		{
			get
			{
				// Each column is weighted by 1, 2, 4 and 8 in turn: with allowRead and allowDelete
				// at 1 and the others at 0, the result is 2|8 = 10.
				AclPrivilege ret = 0;
				ret |= (AclPrivilege)_allowCreate;
				ret |= (AclPrivilege)(_allowRead*2);
				ret |= (AclPrivilege)(_allowUpdate*4);
				ret |= (AclPrivilege)(_allowDelete*8);
				
				return ret;										
			}
			set
			{
				// Each column becomes the NumberUtil.BoolToInt result of whether that flag is
				// fully present in value.
				_allowCreate = NumberUtil.BoolToInt((value & AclPrivilege.Create) == AclPrivilege.Create);
				_allowRead = NumberUtil.BoolToInt((value & AclPrivilege.Read) == AclPrivilege.Read);
				_allowUpdate = NumberUtil.BoolToInt((value & AclPrivilege.Update) == AclPrivilege.Update);
				_allowDelete = NumberUtil.BoolToInt((value & AclPrivilege.Delete) == AclPrivilege.Delete);
			}
		}

		private string _resourceName;
		//priv: 访问控制资源名称
		public string resourceName
		{
			get { return _resourceName; }
			set { _resourceName = value; }
		}


		private string _roleName;
		//priv: 角色名称
		public string roleName
		{
			get { return _roleName; }
			set { _roleName = value; }
		}
		


		public bool isAllowed(AclPrivilege priv)
		{
			// True only when every bit in priv is granted, so a combined request needs all its
			// parts. A priv of 0 always returns true.
			return (priv & privilege ) == priv;
		}
		
		public bool isDenied(AclPrivilege priv)
		{
			// The exact negation of isAllowed, so for a combined priv it is true when any
			// requested bit is missing.
			return !((priv & privilege ) == priv);
		}

		public void allow(AclPrivilege priv)
		{
			// Reads the packed value, adds the bits and writes back through the setter, which
			// updates the allow_* columns.
			privilege |= priv;			
		}

		public void deny(AclPrivilege priv)
		{
			// All ^ priv keeps every bit of All except those in priv. ANDing with it clears just
			// the requested privileges before the setter writes the columns back.
			privilege &= (AclPrivilege.All ^ priv);			
		}		

		//-------------------------------------------------

		public override void Map(DataRow row)
		{
			DataColumnCollection columns = row.Table.Columns;
			// Both names come from optional columns and keep their current values when those
			// columns are absent.
			if(columns.Contains("resource_name")) _resourceName = StringUtil.StringValue(row["resource_name"]);			
			if(columns.Contains("role_name")) _roleName = StringUtil.StringValue(row["role_name"]);			

			base.Map(row);
		}
	}
}
