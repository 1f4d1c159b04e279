using System;
using System.Collections.Generic;
using OBVITIX.Auth.Model.Entity;
using OBVITIX.Auth.Model.Property;
using OBVITIX.Database;
using OBVITIX.Database.TableCommand;

namespace OBVITIX.Auth.Model.Access
{
    /// <summary>
    /// This class supply the utilities to manage users
    /// </summary>
    [Serializable]
    public class AuthUsersAccess
    {
        private Connection connection;
        
        /// <summary>
        /// The connection is only stored here. Opening and closing it is left to the caller.
        /// </summary>
        public AuthUsersAccess(Connection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Return the user entity by the given loginId
        /// </summary>
        /// <param name="loginId">Login ID</param>
        /// <returns>User entity</returns>
        public AuthUsersEntity Get(string loginId)
        {
            TableAccess<AuthUsersEntity,AuthUsersProperty> dao = 
                new TableAccess<AuthUsersEntity,AuthUsersProperty>(connection);
            AuthUsersEntity key = new AuthUsersEntity();
            key.LoginId = loginId;
            AuthUsersEntity user = dao.Get(key);
            // The stored hash never leaves this method. Code that must compare the hash reads the
            // row through TableAccess directly.
            if (user != null) user.Password = null; //not return the password
            return user;
        }

        /// <summary>
        /// Verify if the credential is valid
        /// </summary>
        /// <param name="loginId">Login id</param>
        /// <param name="hashedCredential">Hased password described in base64</param>
        /// <returns>True if the credential is valid</returns>
        public bool VerifyCredential(string loginId, string hashedCredential)
        {
            AuthUsersProperty property = new AuthUsersProperty();
            TableAccess<AuthUsersEntity,AuthUsersProperty> dao =
               new TableAccess<AuthUsersEntity,AuthUsersProperty>(connection);
            // Matches login_id and password together. The value must already be hashed and encoded
            // exactly as stored, because no hashing happens here.
            ComplexCondition condition = new ComplexCondition();
            condition.AddCondition(new ColumnValueCondition(property.LoginId, loginId, "="));
            condition.AddCondition("AND", new ColumnValueCondition(property.Password, hashedCredential, "="));
            List<AuthUsersEntity> list = dao.GetList(condition, null);
            // True when at least one row matches both columns.
            return (list.Count > 0);
        }
    }
}
