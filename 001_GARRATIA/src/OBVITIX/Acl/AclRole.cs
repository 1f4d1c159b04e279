/*
 * Makes a role a tree node that also reports its runtime type's full name as an XML attribute.
 * Assigning that attribute is accepted and ignored.
 */
using System;
using OBVITIX.Models;

namespace OBVITIX.Acl
{
    /// <summary>
    /// ロールを表すクラス
    /// </summary>
    [Serializable]
    public class AclRole : TreeNode, IAclRole
    {
        #region ITypedSerializable メンバ

        /// <summary>
        /// 型名
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string __TypeName
        {
            get { return this.GetType().FullName; }
            set { /* 設定しない */ }
        }

        #endregion
    }
}
