/*
 * Serializable user record with Id, Name and Description that also reports a fixed type name for
 * typed serialization.
 */
using System;
using System.Xml.Serialization;
using OBVITIX.Serializer;

namespace OBVITIX.Auth
{
    /// <summary>
    /// ユーザーオブジェクト
    /// </summary>
    /// <remarks>
    /// ユーザーのインスタンス
    /// </remarks>
    [Serializable]
    public class User:IUser, OBVITIX.Models.ITypedSerializable
    {
        protected string _id;
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        protected string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        protected string _Description;
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        public User()
        {
            // Name and Description start as empty strings, but Id stays null until it is assigned.
            _Name = "";
            _Description = "";
        }

        #region ITypedSerializable メンバ
        /// <summary>
        /// The getter always returns the same fixed type name, and the empty setter lets
        /// XmlSerializer treat the property as read-write while ignoring any incoming value.
        /// </summary>
        [XmlAttribute]
        public string __TypeName
        {
            get
            {
                return "OBVITIX.Auth.User,OBVITIX.Common";
            }
            set { }
        }

        #endregion
    }
}
