/*
 * Writes and reads auth_users rows with login_id prefixes d2t and d2s through three layers:
 * TableAccess used directly, a DataSource made by config name, and DbModel. The first test takes
 * TableAccess through insert, count, exists, update, get, several Pagenate orderings, a paged
 * command ordered by hand, and deletes by entity and by condition, all on one open connection. The
 * second saves entity arrays through DataSource, where the IsModified and IsDeleted flags choose
 * between update and delete. It then finds rows with Criteria and pages them through DbModel. Each
 * step sees the rows left by the earlier ones.
 */
using System.Collections.Generic;
using System.Data;
using OBVITIX.Database;
using OBVITIX.Database.TableCommand;
using OBVITIX.Models;
using Tests.Support;
using Xunit;

namespace Tests.Database
{
    /// <summary>D2: TableAccess, DataSource and DbModel write and read rows of auth_users.</summary>
    [Collection("MariaDb")]
    public class TableAccessTest
    {
        public TableAccessTest() { MariaDb.Start(); }

        [Fact]
        public void TableAccessInsertUpdateDeleteGetListCount()
        {
            MariaDb.Execute("delete from auth_users where login_id like 'd2t%'");
            DefaultEntityProperty p = Tables.Users();
            Connection db = ConnectionFactory.GetConnectionByName("default");
            db.Open();
            try
            {
                var dao = new TableAccess<User, DefaultEntityProperty>(db, p);
                User a = Tables.NewUser("d2t1", "Ann", null), b = Tables.NewUser("d2t2", "Ben", "b");
                Assert.Equal(1, dao.Insert(a));
                Assert.Equal(1, dao.Insert(b));
                Assert.Equal(1, dao.Insert(Tables.NewUser("d2t3", "Cid", "c")));
                // This one LIKE condition is reused by every count, page and delete below, and it
                // matches the three d2t ids.
                TableCommandCondition like = new ColumnValueCondition(p["login_id"], "d2t%", "LIKE");
                Assert.Equal(3, dao.Count(like));
                Assert.True(dao.Exists(a));

                b["name"] = "Benny";
                Assert.Equal(1, dao.Update(b));
                // Get finds the row from a User whose key is d2t2; its null name and description
                // do not affect the lookup, and it returns the updated name.
                User got = dao.Get(Tables.NewUser("d2t2", null, null));
                Assert.Equal("Benny", got["name"]);
                Assert.Null(dao.Get(a)["description"]);

                var order = new List<TableCommandColumn> { new TableCommandColumn(p["login_id"], "auth_users.login_id") };
                // Pagenate(like, order, 3, 2) over three rows returns only d2t3, and (…, 2, 2)
                // returns d2t2 and d2t3. So the third argument is a 1-based first row and the
                // fourth a row count, not a page number.
                Assert.Equal(3, dao.Pagenate(like, order, 1, 5).Count);
                Assert.Equal(new object[] { "d2t3" }, dao.Pagenate(like, order, 3, 2).ConvertAll(u => u["login_id"]));
                Assert.Equal(2, dao.Pagenate(like, null, 1, 2).Count);
                // An order column given without an expression, and one given as
                // "auth_users.login_id asc", both sort ascending and return the same page.
                var byColumn = new List<TableCommandColumn> { new TableCommandColumn(p["login_id"]) };
                Assert.Equal(new object[] { "d2t2", "d2t3" }, dao.Pagenate(like, byColumn, 2, 2).ConvertAll(u => u["login_id"]));
                var ascending = new List<TableCommandColumn> { new TableCommandColumn(p["login_id"], "auth_users.login_id asc") };
                Assert.Equal(new object[] { "d2t2", "d2t3" }, dao.Pagenate(like, ascending, 2, 2).ConvertAll(u => u["login_id"]));
                // The paged command is built with no order and gets its order afterwards. Its
                // result columns are named table__column, as auth_users__login_id shows.
                PagedSelectCommand paged = dao.BuildPagedSelectCommand(like, null, 2, 2);
                paged.AddOrderBy(p["login_id"]);
                DataRowCollection rows = db.ExecuteQuery(paged.GetCommand()).Tables[0].Rows;
                Assert.Equal(new object[] { "d2t2", "d2t3" }, new[] { rows[0]["auth_users__login_id"], rows[1]["auth_users__login_id"] });
                Assert.Equal(1, dao.Delete(a));
                Assert.False(dao.Exists(a));
                // After a is deleted, only d2t2 and d2t3 match, and the DESC order expression puts
                // d2t3 first.
                List<User> list = dao.GetList(like, new List<TableCommandColumn> { new TableCommandColumn(p["login_id"], "auth_users.login_id DESC") });
                Assert.Equal(new object[] { "d2t3", "d2t2" }, new[] { list[0]["login_id"], list[1]["login_id"] });
                // The condition delete removes the two remaining rows, after which the count is 0.
                Assert.Equal(2, dao.Delete(like));
                Assert.Equal(0, dao.Count(like));
            }
            finally { db.Close(); }
        }

        [Fact]
        public void DataSourceAndDbModelSaveAndFind()
        {
            MariaDb.Execute("delete from auth_users where login_id like 'd2s%'");
            DefaultEntityProperty p = Tables.Users();
            Connection db = ConnectionFactory.GetConnectionByName("default");
            var f = db.getExpressionFactory();
            DataSource<User> source = DataSourceFactory.getDataSource<User>("default");
            source.setProperty(p);
            User a = Tables.NewUser("d2s1", "Amy", null), b = Tables.NewUser("d2s2", "Bill", "b"), c = Tables.NewUser("d2s3", "Cat", "c");
            // All three entities are new, so save inserts each of them and reports 3 rows.
            Assert.Equal(3, source.save(new[] { a, b, c }));

            b["name"] = "Billy"; b.IsModified = true;
            c.IsDeleted = true;
            // b is marked modified and c deleted, so this save updates b and deletes c. a adds
            // nothing, which gives 2 affected rows.
            Assert.Equal(2, source.save(new[] { a, b, c }));

            Criteria criteria = new Criteria().where(f.complex().add(f.columnValue(p["login_id"], "d2s%", "LIKE"))).orderBy("auth_users.login_id", "DESC");
            // One Criteria is used for two finds, so building its command must leave the condition
            // usable again. After c's delete, d2s1 and d2s2 remain.
            Assert.Equal(2, source.find(criteria).Count);
            List<User> found = source.find(criteria);   // the same complex() condition built again
            Assert.Equal(new object[] { "d2s2", "d2s1" }, new[] { found[0]["login_id"], found[1]["login_id"] });
            Assert.Equal("Billy", found[0]["name"]);
            // Rows loaded by find come back with IsNew false.
            Assert.False(found[0].IsNew);

            var model = new DbModel<User, DefaultEntityProperty>(db, p);
            db.Open();
            try
            {
                User key = Tables.NewUser("d2s1", null, null);
                Assert.Equal("Amy", model.get(key)["name"]);
                Assert.Equal(1, model.save(Tables.NewUser("d2s4", "Dot", null)));
                Criteria page = new Criteria().where(f.columnValue(p["login_id"], "d2s%", "LIKE")).orderBy("auth_users.login_id");
                // Matches are d2s1, d2s2 and d2s4 in ascending order. Offset 1 skips d2s1 and
                // limit 2 keeps d2s2 and d2s4.
                page.limit = 2; page.offset = 1;
                found = model.find(page);
                Assert.Equal(new object[] { "d2s2", "d2s4" }, new[] { found[0]["login_id"], found[1]["login_id"] });
            }
            finally { db.Close(); }
        }
    }
}
