using System;
using OBVITIX.Util;
using OBVITIX.Database.TableCommand;
using OBVITIX.Models;
using OBVITIX.FieldProperties;

namespace OBVITIX.Auth.Model.TableRow
{
    /// <summary>
    /// auth_users entity for table access
    /// </summary>
    [Serializable]
    public class AuthUsersTableRow : OBVITIX.Models.Entity, ICloneable
    {
        protected string _LoginId;
        protected string _Name;
        protected string _Password;
        protected string _Description;

        /// <summary>
        /// Get or set login_id
        /// </summary>
        public string LoginId
        {
            get { return _LoginId; }
            set { _LoginId = value; }
        }
        /// <summary>
        /// Get or set name
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// Get or set password
        /// </summary>
        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }
        /// <summary>
        /// Get or set description
        /// </summary>
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
    
        /// <summary>
        /// Every column starts as "", not null, so an unloaded row returns empty strings from
        /// GetValue.
        /// </summary>
        public AuthUsersTableRow()
        {
            _LoginId = "";
            _Name = "";
            _Password = "";
            _Description = "";

        }

        /// <summary>
        /// Set the value to the field
        /// </summary>
        /// <param name="name">Field name</param>
        /// <param name="value">Value</param>
        public override void SetValue(string name, Object value)
        {
            // Names are raw column names compared case-sensitively. An unknown name is ignored
            // without error, and values pass through StringUtil.StringValue.
            if (name == "login_id") _LoginId = OBVITIX.Util.StringUtil.StringValue(value);
            if (name == "name") _Name = OBVITIX.Util.StringUtil.StringValue(value);
            if (name == "password") _Password = OBVITIX.Util.StringUtil.StringValue(value);
            if (name == "description") _Description = OBVITIX.Util.StringUtil.StringValue(value);
        }

        /// <summary>
        /// Get the value of the field
        /// </summary>
        /// <param name="name">Field name</param>
        /// <returns>Value of the field</returns>
        public override Object GetValue(string name)
        {
            // An unknown column name returns null instead of throwing.
            if (name == "login_id") return _LoginId;
            if (name == "name") return _Name;
            if (name == "password") return _Password;
            if (name == "description") return _Description;
            return null;
        }

        /// <summary>
        /// Clone the object
        /// </summary>
        /// <returns>Cloned object</returns>
        public virtual object Clone()
        {
            // Creates the base row type. AuthUsersEntity overrides Clone so its clone stays an
            // entity.
            AuthUsersTableRow target = new AuthUsersTableRow();
            target.CopyFrom(this);
            return target;   
        }

        /// <summary>
        /// Copy values from the row to the object
        /// </summary>
        /// <param name="source">Source row to be copy</param>
        public virtual void CopyFrom(AuthUsersTableRow source)
        {
            // A new column must be added here as well as to the constructor, SetValue and
            // GetValue.
            LoginId = source.LoginId;
            Name = source.Name;
            Password = source.Password;
            Description = source.Description;

        }
    }
}
