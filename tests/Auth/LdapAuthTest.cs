/*
 * Starts a local slapd that holds two people, alice and bob. It writes a config naming
 * LdapAuthProvider with the server's URL and admin bind, then logs in through a domain opened on
 * that config. A login succeeds only with the matching userPassword; a wrong, empty or unknown
 * credential gives null. The test uses no database and is not in the MariaDb collection.
 */
using System;
using System.IO;
using OBVITIX.Auth;
using Tests.Support;
using Xunit;

namespace Tests.Auth
{
    /// <summary>D8: LdapAuthProvider, as AuthProviderFactory makes it, against a local slapd (appSettings LdapUrl, LdapPrincipal, LdapCredentials).</summary>
    public class LdapAuthTest
    {
        /// <summary>Runs in the domain of the written ldap.config.</summary>
        public class InDomain : MarshalByRefObject
        {
            public string Login(string loginId, string password)
            {
                AuthProvider provider = AuthProviderFactory.GetInstance();
                if (!provider.Authenticate(loginId, password)) return null;
                string name = provider.GetIdentity().Name;
                provider.Logout();
                return provider.GetType().Name + ":" + name;
            }
        }

        [Fact]
        public void BindsAsTheUser()
        {
            // Slapd.Start loads these LDIF entries under Slapd.Suffix and returns the port the
            // server listens on, which then goes into LdapUrl.
            int port = Slapd.Start("dn: ou=people," + Slapd.Suffix + "\nobjectClass: organizationalUnit\nou: people\n\n"
                + "dn: uid=alice,ou=people," + Slapd.Suffix + "\nobjectClass: inetOrgPerson\nuid: alice\ncn: Alice\nsn: A\nuserPassword: wonder\n\n"
                + "dn: uid=bob,ou=people," + Slapd.Suffix + "\nobjectClass: inetOrgPerson\nuid: bob\ncn: Bob\nsn: B\nuserPassword: builder\n");
            string config = Path.Combine(Slapd.Dir, "ldap.config");
            // The config is written beside the server's files and declares only the log and
            // authenticate sections.
            File.WriteAllText(config, "<configuration><configSections>"
                + "<section name=\"log\" type=\"OBVITIX.Config.LogConfigSettingSection, OBVITIX.Common\" />"
                + "<section name=\"authenticate\" type=\"OBVITIX.Auth.AuthConfigSection, OBVITIX.Common\" /></configSections>"
                + "<appSettings><add key=\"LdapUrl\" value=\"LDAP://127.0.0.1:" + port + "/" + Slapd.Suffix + "\" />"
                + "<add key=\"LdapPrincipal\" value=\"" + Slapd.Admin + "\" /><add key=\"LdapCredentials\" value=\"" + Slapd.AdminPassword + "\" /></appSettings>"
                + "<log /><authenticate providerClass=\"OBVITIX.Auth.LdapAuthProvider,OBVITIX.Database\" storageClass=\"OBVITIX.Auth.DefaultAuthStorage\" />"
                + "</configuration>");
            using (var domain = new ConfigDomain(config))
            {
                InDomain ldap = domain.Create<InDomain>();
                // The type name shows that the factory picked the configured class. The identity
                // name is nulluser even for an LDAP login.
                Assert.Equal("LdapAuthProvider:nulluser", ldap.Login("alice", "wonder"));
                Assert.Equal("LdapAuthProvider:nulluser", ldap.Login("bob", "builder"));
                Assert.Null(ldap.Login("alice", "builder"));
                Assert.Null(ldap.Login("alice", ""));
                Assert.Null(ldap.Login("carol", "wonder"));
            }
        }
    }
}
