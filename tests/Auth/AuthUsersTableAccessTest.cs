/*
 * Runs insert, get, update, count, delete and exists against auth_users through the table access,
 * on one open default connection. Only login ids that start with atu are used, so other rows stay
 * untouched. The connection is closed in finally even when an assertion fails.
 */
using OBVITIX.Auth.Model.Access;
using OBVITIX.Auth.Model.TableAccess;
using OBVITIX.Auth.Model.TableProperty;
using OBVITIX.Auth.Model.TableRow;
using OBVITIX.Database;
using OBVITIX.Database.TableCommand;
using Tests.Support;
using Xunit;

namespace Tests.Auth
{
    /// <summary>D2 through the generated auth_users access of 004.</summary>
    [Collection("MariaDb")]
    public class AuthUsersTableAccessTest
    {
        public AuthUsersTableAccessTest() { MariaDb.Start(); }

        /// <summary>
        /// Rows are looked up by login id, so a row with only the id set serves as the key for Get,
        /// Delete and Exists.
        /// </summary>
        private static AuthUsersTableRow Row(string id, string name) { return new AuthUsersTableRow { LoginId = id, Name = name, Password = "x" }; }

        [Fact]
        public void InsertUpdateDeleteGetListCount()
        {
            MariaDb.Execute("delete from auth_users where login_id like 'atu%'");
            Connection db = ConnectionFactory.GetConnectionByName("default");
            db.Open();
            try
            {
                var dao = new AuthUsersTableAccess(db);
                var like = new ColumnValueCondition(new AuthUsersTableProperty().LoginId, "atu%", "LIKE");
                Assert.Equal(1, dao.Insert(Row("atu1", "Ann")));
                Assert.Equal(1, dao.Insert(Row("atu2", "Ben")));
                AuthUsersTableRow ann = dao.Get(Row("atu1", null));
                ann.Name = "Anna";
                ann.Description = "admin";
                Assert.Equal(1, dao.Update(ann));
                // Update wrote both of the changed columns.
                Assert.Equal("Anna:admin", dao.Get(Row("atu1", null)).Name + ":" + dao.Get(Row("atu1", null)).Description);
                Assert.Equal(2, dao.Count(like));
                Assert.Equal(1, dao.Delete(Row("atu2", null)));
                Assert.False(dao.Exists(Row("atu2", null)));
                Assert.True(dao.Exists(ann));
                // Getting a deleted key gives null.
                Assert.Null(dao.Get(Row("atu2", null)));
                Assert.Null(new AuthUsersAccess(db).Get("atu2"));   // a login id with no row
                // After the delete, only atu1 matches the LIKE condition.
                Assert.Equal("atu1", dao.GetList(like, null)[0].LoginId);
                Assert.Equal(1, dao.Count(like));
            }
            finally { db.Close(); }
        }
    }
}
