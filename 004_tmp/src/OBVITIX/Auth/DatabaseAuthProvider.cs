/*
 * Authenticates users against the auth_users table. Authenticate opens a connection from the
 * configured settings and keeps it in a field for the length of the base Authenticate call,
 * closing it in a finally block. VerifyCredential checks the stored hash with the configured hash
 * method, and LoadIdentity loads the user and adds ACL roles keyed by the user's Id, which is the
 * login id.
 */
using OBVITIX.Acl;
using OBVITIX.Auth;
using OBVITIX.Models;
using OBVITIX.Auth.Model.Entity;
using OBVITIX.Auth.Model.Property;
using OBVITIX.Auth.Model.Access;
using OBVITIX.Database;
using OBVITIX.Database.Config;
using OBVITIX.Util;

namespace OBVITIX.Auth
{
    public class DatabaseAuthProvider : AuthProvider
    {

        /// <summary>
        /// Shared by LoadIdentity and VerifyCredential; it is open only between Open and Close in
        /// Authenticate.
        /// </summary>
        private Connection connection = null;

        public override bool Authenticate(string loginId, string credential)
        {
            ConnectionConfigElement connectionConfig = ConnectionConfigFactory.GetConfig(config.Connection);
            connection = ConnectionFactory.GetConnection(null, connectionConfig);
            connection.Open();
            try
            {
                return base.Authenticate(loginId, credential);
            }
            finally
            {
                connection.Close();
            }
        }

        protected override Identity LoadIdentity(string loginId)
        {
            Identity identity = new Identity();
            AuthUsersAccess access = new AuthUsersAccess(connection);
            identity.User = access.Get(loginId);
            AccessControl acl = AclFactory.GetInstance();
            identity.Roles = acl.GetRolesByUser(identity.User.Id);
            return identity;
        }

        protected override bool VerifyCredential(string loginId, string credential)
        {
            // Reads through TableAccess rather than AuthUsersAccess.Get, because Get clears
            // Password and the hash check needs the stored value.
            AuthUsersEntity user = new TableAccess<AuthUsersEntity, AuthUsersProperty>(connection).Get(new AuthUsersEntity { LoginId = loginId });
            return user != null && AbstractPasswordHash.GetInstance(config.HashMethod, config.Encode, config.SaltLength).ValidateHash(credential, user.Password);
        }
        
    }
}
