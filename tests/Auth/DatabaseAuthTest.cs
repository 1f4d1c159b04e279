/*
 * Logs users in through the database provider that db.config selects, with passwords stored as
 * SSHA hashes made in the test's own domain. The hash settings used here must match the
 * authenticate section, or no stored hash would validate. Roles come from the auth_users_roles
 * rows of TreeTest.LoadTrees.
 */
using System;
using OBVITIX.Auth;
using Tests.Acl;
using Tests.Support;
using Xunit;

namespace Tests.Auth
{
    /// <summary>D7: DatabaseAuthProvider, as AuthProviderFactory makes it from the authenticate section of db.config (SSHA, HEX, salt 4).</summary>
    [Collection("MariaDb")]
    public class DatabaseAuthTest
    {
        public DatabaseAuthTest() { MariaDb.Start(); }

        /// <summary>Runs in the db.config domain: logs in, gives "user name:roles" or null when refused.</summary>
        public class InDomain : MarshalByRefObject
        {
            public string Login(string loginId, string password)
            {
                AuthProvider provider = AuthProviderFactory.GetInstance();
                // A refused login returns null before any identity is read.
                if (!provider.Authenticate(loginId, password)) return null;
                Identity identity = AuthProviderFactory.GetInstance().GetIdentity();
                // Logging out before returning leaves the provider unauthenticated for the next
                // call.
                provider.Logout();
                return identity.User.Name + ":" + string.Join(",", identity.Roles.ConvertAll(r => r.name));
            }
        }

        [Fact]
        public void SaltedHashLoginWithRoles()
        {
            TreeTest.LoadTrees();
            AbstractPasswordHash ssha = AbstractPasswordHash.GetInstance("SSHA", "HEX", 4);
            MariaDb.Execute("delete from auth_users where login_id like 'acl%';"
                + "insert into auth_users values ('acl1','Ann','" + ssha.CreateHash("s3cret") + "',null),('acl2','Bob','" + ssha.CreateHash("pw2") + "',null)");
            using (var domain = new ConfigDomain("db.config"))
            {
                InDomain auth = domain.Create<InDomain>();
                Assert.Equal("Ann:manager,auditor", auth.Login("acl1", "s3cret"));
                Assert.Equal("Bob:guest", auth.Login("acl2", "pw2"));
                Assert.Null(auth.Login("acl1", "pw2"));
                Assert.Null(auth.Login("acl2", ""));
                // acl9 has no row, so it is refused just like a wrong password.
                Assert.Null(auth.Login("acl9", "s3cret"));
            }
        }
    }
}
