/*
 * Holds one access rule that links a resource and a role to a set of privilege flags, and tests or
 * edits those flags with bitwise operations. The check methods AND the stored flags with the
 * requested ones. The allow methods OR bits in, and the deny methods clear them through a mask
 * built from All. The __TypeName attribute writes the runtime type name into XML output.
 */
using System;
using System.Xml.Serialization;
using OBVITIX.Models;

namespace OBVITIX.Acl
{
    [Serializable]
    public class AclRule : IAclRule, ITypedSerializable
    {
        protected int _id;
        protected int _resourceId;
        protected int _roleId;
        protected string _description;
        protected AclPrivilege _privilege;

        protected string _resourceName;
        protected string _roleName;

        // Proterties ↓ ----
        public int id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public int resourceId
        {
            get
            {
                return _resourceId;
            }
            set
            {
                _resourceId = value;
            }
        }

        public int roleId
        {
            get
            {
                return _roleId;
            }
            set
            {
                _roleId = value;
            }
        }

        public string description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        public AclPrivilege privilege
        {
            get
            {
                return _privilege;
            }
            set
            {
                _privilege = value;
            }
        }

        public string resourceName
        {
            get
            {
                return _resourceName;
            }
            set
            {
                _resourceName = value;
            }
        }

        public string roleName
        {
            get
            {
                return _roleName;
            }
            set
            {
                _roleName = value;
            }
        }
        // ---- Proterties ↑

        public AclRule()
        {
            _id = 0;
            _resourceId = 0;
            _roleId = 0;
            _description = "";
            _resourceName = "";
            _roleName = "";
            _privilege = AclPrivilege.None;
        }

        /// <summary>
        /// 指定の権限が許可されているかを調べる
        /// 権限に All が含まれていた場合は、ほかの権限が含まれていなくても、
        /// すべてに対してアクセス可能なので、trueを返す。
        /// 権限に All がひとつも含まれていない場合は、含んでいる権限に対してのみ、アクセス可能なので、
        /// すべての権限 priv に対してアクセス可能な権限を持っている場合のみ、trueを返す。
        /// </summary>
        public bool isAllowed(AclPrivilege priv)
        {
            // Every requested bit must be present. With stored bits 011 and a request of 101, the
            // AND gives 001, which differs from 101, so the result is false; a request of 001
            // gives 001 and true. A request with no bits set always passes.
            AclPrivilege andPriv = privilege & priv;

            // 指定のすべての権限において、アクセス可能であれば true
            return (andPriv == priv);
        }

        /// <summary>
        /// 指定された権限を許可する
        /// </summary>
        public void setAllowed(AclPrivilege priv)
        {
            privilege |= priv;
        }

        public void setAllowed(AclPrivilege priv, bool allow)
        {
            // With allow false this clears bits the same way setDenied does: if All covers 111 and
            // priv is 010, the XOR mask is 101, and the AND keeps every other bit.
            if (allow)
                privilege |= priv;
            else
                privilege &= (AclPrivilege.All ^ priv);
        }

        /// <summary>
        /// 指定の権限が許可されていないかを調べる
        /// 指定の権限 priv のうち、一つでも許可されていない権限がある場合は true を返す。
        /// 権限に All が含まれていた場合は、すべてに対してアクセス可能なので、falseを返す。
        /// </summary>
        public bool isDenied(AclPrivilege priv)
        {
            // This is exactly the negation of isAllowed: stored 011 with a request of 101 gives
            // true, because bit 100 is missing.
            AclPrivilege andPriv = privilege & priv;

            // 指定のすべての権限において、アクセス可能であれば trueなので、 !で反転させfalse
            // 指定の権限のいずれかが含まれていなければ、trueを返したいので、反転させる。
            return (andPriv != priv);
        }

        /// <summary>
        /// 指定された権限を拒否する
        /// </summary>
        public void setDenied(AclPrivilege priv)
        {
            // Clears only the requested bits, so denying bits that are already clear leaves the
            // flags unchanged.
            privilege &= (AclPrivilege.All ^ priv);
        }

        /// <summary>
        /// 同上
        /// </summary>
        public void allow(AclPrivilege priv)
        {
            privilege |= priv;
        }

        public void deny(AclPrivilege priv)
        {
            // Same masking as setDenied and setAllowed(priv, false).
            privilege &= (AclPrivilege.All ^ priv);
        }
          
        /// <summary>
        /// The getter reports the runtime type's full name, so a subclass writes its own name. The
        /// empty setter lets XmlSerializer, which needs a public setter to handle a property, read
        /// the attribute back and discard it.
        /// </summary>
        [XmlAttribute()]
        public string __TypeName 
        {
            get
            {
                return this.GetType().FullName; 
            }
            set
            {}
        }
        
    }
}
