/*
 * Checks the null provider that AuthProviderFactory gives with the test configuration. Also checks
 * that an Identity, with its user and roles, survives XmlSerializer round trips, both alone and
 * inside an array.
 */
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using OBVITIX.Acl;
using OBVITIX.Auth;
using Xunit;

namespace Tests.Core
{
    public class AuthTest
    {
        [Fact]
        public void NullProviderLogsInAndOut()
        {
            AuthProvider p = AuthProviderFactory.GetInstance();
            Assert.IsType<NullAuthProvider>(p);
            // The null provider accepts only nulluser with the password nulluser; any other pair
            // fails.
            Assert.False(p.Authenticate("nulluser", "wrong"));
            Assert.False(p.Authenticate("someone", "nulluser"));
            Assert.False(p.IsAuthenticated());
            Assert.Null(p.GetIdentity());
            Assert.True(p.Authenticate("nulluser", "nulluser"));
            try
            {
                // A second GetInstance call sees the login, so the authenticated state is shared
                // across calls.
                Assert.True(AuthProviderFactory.GetInstance().IsAuthenticated());
                Assert.Equal("nulluser", p.GetIdentity().Name);
            }
            finally
            {
                // Logging out in finally keeps a failed assertion from leaving the shared provider
                // logged in.
                p.Logout();
            }
            Assert.False(p.IsAuthenticated());
            Assert.Null(p.GetIdentity());
            // the provider hashes with hashMethod/encode/saltLength of the section
            Assert.True(AbstractPasswordHash.GetInstance("SSHA", "HEX", 4).ValidateHash("pw", p.Hash("pw")));
        }

        [Fact]
        public void IdentityRoundTripsThroughXml()
        {
            Identity id = new Identity(new NullUser());
            id.Roles.Add(new AclRole { id = 1, name = "admin" });
            id.Roles.Add(new AclRole { id = 2, name = "staff" });
            StringWriter w = new StringWriter();
            new XmlSerializer(typeof(Identity)).Serialize(w, id);
            Identity back = (Identity)new XmlSerializer(typeof(Identity)).Deserialize(new StringReader(w.ToString()));
            // The user comes back as NullUser, so the serializer keeps the concrete user type.
            Assert.IsType<NullUser>(back.User);
            Assert.Equal("nulluser", back.Name);
            Assert.Equal(new[] { "1:admin", "2:staff" }, back.Roles.ConvertAll(r => r.id + ":" + r.name));
        }

        [Fact]
        public void IdentityOfAUserRoundTripsThroughXml()
        {
            StringWriter w = new StringWriter();
            new XmlSerializer(typeof(Identity)).Serialize(w, new Identity(new User { Id = "alice", Name = "Alice" }));
            Identity back = (Identity)new XmlSerializer(typeof(Identity)).Deserialize(new StringReader(w.ToString()));
            Assert.IsType<User>(back.User);
            Assert.Equal("alice", back.Name);
            Assert.Equal("Alice", back.User.Name);
        }

        [Fact]
        public void IdentitiesInsideALargerDocumentReadBack()
        {
            Identity alice = new Identity(new User { Id = "alice", Name = "Alice" });
            alice.Roles.Add(new AclRole { id = 1, name = "admin" });
            XmlSerializer xs = new XmlSerializer(typeof(Identity[]));
            StringWriter w = new StringWriter();
            // Three identities are written: a user with one role, a NullUser with none, and one
            // with no user at all.
            xs.Serialize(w, new[] { alice, new Identity(new NullUser()), new Identity() });
            // read as written, indented, by a reader that keeps whitespace; and a User element without its type name
            Task<Identity[]> read = Task.Run(() => (Identity[])xs.Deserialize(XmlReader.Create(new StringReader(w.ToString()))));
            Task<Identity> bob = Task.Run(() => (Identity)new XmlSerializer(typeof(Identity)).Deserialize(new StringReader("<Identity><User><Id>bob</Id></User><Roles /></Identity>")));
            // Both reads run on tasks with a five-second limit, so a read that hangs fails the
            // test instead of blocking it.
            Assert.True(read.Wait(5000) && bob.Wait(5000));
            // Name is read only when User is set; the identity without a user shows as a dash.
            Assert.Equal(new[] { "alice:1", "nulluser:0", "-:0" }, System.Array.ConvertAll(read.Result, i => (i.User == null ? "-" : i.Name) + ":" + i.Roles.Count));
            // A User element with no type name is read back as no user.
            Assert.Null(bob.Result.User);
        }
    }
}
