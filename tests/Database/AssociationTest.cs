/*
 * Database tests against MariaDB. The first seeds users, roles and user-role links under d4 ids
 * and role ids 401 to 403, then loads users with a to-many association to the link table, which
 * nests a to-one association to the role. It checks the order, the grouping per user, a user with
 * no links, a custom entity creator and a table with no entity type. The second writes Dscn text
 * of an object into the ObjectSerialize table and reads it back.
 */
using System.Collections.Generic;
using System.IO;
using OBVITIX.Database;
using OBVITIX.Database.Expressions;
using OBVITIX.Models;
using OBVITIX.Serializer;
using Tests.Support;
using Xunit;

namespace Tests.Database
{
    /// <summary>D4 associations to-one and to-many; D10 serialized objects in table ObjectSerialize.</summary>
    [Collection("MariaDb")]
    public class AssociationTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so Start runs before every test.
        /// </summary>
        public AssociationTest() { MariaDb.Start(); }

        [Fact]
        public void UsersWithTheirRoles()
        {
            MariaDb.Execute("delete from auth_users where login_id like 'd4%'; delete from auth_users_roles where login_id like 'd4%'; delete from acl_roles where id between 400 and 499;"
                + "insert into auth_users values ('d4a','A','x',null),('d4b','B','x',null),('d4c','C','x',null);"
                + "insert into acl_roles (id, name, deleted) values (401,'admin',0),(402,'editor',0),(403,'guest',0);"
                + "insert into auth_users_roles values ('d4a',403),('d4a',401),('d4a',402),('d4c',402)");
            DefaultEntityProperty u = Tables.Users(), ur = Tables.UsersRoles(), r = Tables.Roles();
            Connection db = ConnectionFactory.GetConnectionByName("default");
            ExpressionFactory f = db.getExpressionFactory();
            // The chain is users to auth_users_roles by login_id (many), then each link to
            // acl_roles by acl_roles_id (one). Only the outer association is passed to associate.
            Association toRole = new Association("role", Association.Multiplicity.TO_ONE, r, f.relation(ur["acl_roles_id"], r["id"]));
            Association toRoles = new Association("roles", Association.Multiplicity.TO_MANY, ur, f.relation(u["login_id"], ur["login_id"]));
            toRoles.add(toRole);
            Criteria c = new Criteria().where(f.columnValue(u["login_id"], "d4%", "LIKE")).orderBy("auth_users.login_id").orderBy("acl_roles.id");
            db.Open();
            List<User> users;
            // The connection is closed in finally, even when the query throws.
            try { users = new AssociationSelect<User>(db).from(u).associate(toRoles).setCriteria(c).queryAsEntity(); }
            finally { db.Close(); }

            Assert.Equal(new object[] { "d4a", "d4b", "d4c" }, users.ConvertAll(x => x["login_id"]).ToArray());
            Assert.Equal(new object[] { "admin", "editor", "guest" }, users[0].roles.ConvertAll(x => x.role["name"]).ToArray());
            Assert.Equal(401, users[0].roles[0]["acl_roles_id"]);
            // A user with no link rows gets null roles, not an empty list.
            Assert.Null(users[1].roles);
            Assert.Equal("editor", users[2].roles[0].role["name"]);

            // mapToEntity: a to-one under a to-many, built by the association's own creator; a table with no entity type
            Association made = new Association("role", Association.Multiplicity.TO_ONE, r, (row, alias) => { Role x = new Role(); x.Map(row, alias); return x; }, f.relation(ur["acl_roles_id"], r["id"]));
            Association many = new Association("roles", Association.Multiplicity.TO_MANY, ur, f.relation(u["login_id"], ur["login_id"]));
            many.add(made);
            DefaultEntityProperty untyped = Tables.Roles();
            untyped.entityType = null;
            db.Open();
            try
            {
                var select = new AssociationSelect<User>(db).from(u).associate(many)
                    .setCriteria(new Criteria().where(f.columnValue(u["login_id"], "d4a")).orderBy("acl_roles.id"));
                // query and mapToEntity are called apart, and the result must match the one-step
                // call.
                users = select.mapToEntity(select.query());
                Assert.Equal(new object[] { "admin", "editor", "guest" }, users[0].roles.ConvertAll(x => x.role["name"]).ToArray());
                var plain = new AssociationSelect<UserRole>(db).from(ur).associate(new Association("role", Association.Multiplicity.TO_ONE, untyped, f.relation(ur["acl_roles_id"], untyped["id"])))
                    .setCriteria(new Criteria().where(f.columnValue(ur["login_id"], "d4c")));
                Assert.Equal("d4c", plain.mapToEntity(plain.query())[0]["login_id"]);
            }
            finally { db.Close(); }
        }

        public class Box { public string Name; public int[] Sizes; }

        [Fact]
        public void ObjectSerializedIntoTheDatabase()
        {
            var ser = new DscnSerializer(typeof(Box));
            for (int round = 0; round < 2; round++)
                using (var w = new DbDscnSerializeWriter("d10-box"))
                {
                    ser.Serialize(w, new Box { Name = "box " + round, Sizes = new[] { 3, 1, 4 + round } });
                    w.Close();
                }
            Assert.Equal(6L, MariaDb.Scalar("select count(*) from ObjectSerialize where id = 'd10-box'"));

            Box back;
            using (var reader = new DbDscnSerializeReader("d10-box"))
            {
                back = (Box)ser.Deserialize(reader);
                reader.Close();
            }
            Assert.Equal("box 1", back.Name);
            Assert.Equal(new[] { 3, 1, 5 }, back.Sizes);

            // read line by line until Peek tells the end
            var lines = new List<string>();
            using (var reader = new DbDscnSerializeReader("d10-box"))
                while (reader.Peek() >= 0 && lines.Count < 100) lines.Add(reader.ReadLine());
            Assert.Equal(6, lines.Count);
            Assert.DoesNotContain(null, lines);
        }
    }
}
