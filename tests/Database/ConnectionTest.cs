/*
 * Runs one Connection from ConnectionFactory against auth_users rows whose login_id starts with
 * d1. It covers single and batch inserts, scalar, DataTable, reader, multi-result, entity-list and
 * serialized queries, schema lookups and two transactions, then checks the committed rows through
 * MariaDb after Close. A second test expects driver errors, an unreachable server and the
 * sqlserver entry to surface as ConnectionException. Insert and Select build the parameterised
 * commands both tests use. Rows from earlier steps stay in the table, so every count depends on
 * the order of the steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using OBVITIX.Database;
using Tests.Support;
using Xunit;

namespace Tests.Database
{
    /// <summary>D1: a connection by config name runs queries, updates, batches and transactions on the stand-in.</summary>
    [Collection("MariaDb")]
    public class ConnectionTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the server start runs before every test
        /// method.
        /// </summary>
        public ConnectionTest() { MariaDb.Start(); }

        /// <summary>
        /// Builds a parameterised insert with a fixed password. A null description stores NULL, and
        /// the error test relies on a null id making the insert fail.
        /// </summary>
        private static Command Insert(string id, string name, string description)
        {
            Command c = new Command("insert into auth_users (login_id, name, password, description) values (@id, @name, @pw, @d)");
            c.SetParameter(new Parameter("@id", DbType.String, id));
            c.SetParameter(new Parameter("@name", DbType.String, name));
            c.SetParameter(new Parameter("@pw", DbType.String, "x"));
            c.SetParameter(new Parameter("@d", DbType.String, description));
            return c;
        }

        /// <summary>
        /// Ordering by login_id keeps row positions stable for the index-based asserts. A pattern
        /// without wildcards, such as 'd1a', matches a single id.
        /// </summary>
        private static Command Select(string like)
        {
            Command c = new Command("select login_id, name, description from auth_users where login_id like @p order by login_id");
            c.SetParameter(new Parameter("@p", DbType.String, like));
            return c;
        }

        [Fact]
        public void QueriesUpdatesAndTransactions()
        {
            MariaDb.Execute("delete from auth_users where login_id like 'd1%'");
            Connection db = ConnectionFactory.GetConnectionByName("default");
            db.Open();
            try
            {
                Assert.Equal(1, db.ExecuteUpdate(Insert("d1a", "Alice", null)));
                // ExecuteUpdateBatch returns the affected rows of both inserts added together, 1 +
                // 1 = 2.
                Assert.Equal(2, db.ExecuteUpdateBatch(new[] { Insert("d1b", "Bob", "b"), Insert("d1c", "Carol", "c") }));
                // The unboxing cast to int only succeeds if ExecuteScalar hands the count back as
                // Int32. MariaDb.Scalar below returns it as long instead.
                Assert.Equal(3, (int)db.ExecuteScalar(new Command("select count(*) from auth_users where login_id like 'd1%'")));

                DataTable t = db.ExecuteQuery(Select("d1%")).Tables[0];
                Assert.Equal(new object[] { "d1a", "d1b", "d1c" }, new[] { t.Rows[0][0], t.Rows[1][0], t.Rows[2][0] });
                // Alice was inserted with a null description. The DataTable holds that as
                // DBNull.Value, whereas the entity rows further down turn it into null.
                Assert.Equal(DBNull.Value, t.Rows[0]["description"]);

                var names = new List<string>();
                using (DbDataReader r = db.ExecuteReader(Select("d1%")))
                    while (r.Read()) names.Add(r.GetString(1));
                Assert.Equal(new[] { "Alice", "Bob", "Carol" }, names);

                // Batch results are named Table0 and Table1 in command order. 'd1a' matches one
                // row, and 'd1_' (d1 plus any one character) matches all three.
                DataSet batch = db.ExecuteQueryBatch(new[] { Select("d1a"), Select("d1_") });
                Assert.Equal(new[] { 1, 3 }, new[] { batch.Tables["Table0"].Rows.Count, batch.Tables["Table1"].Rows.Count });

                // Each row becomes a User whose SetValue maps DBNull to null, so Alice's
                // description reads as null.
                List<User> users = db.ExecuteQueryAsTableRows<User>(Select("d1%"));
                Assert.Equal("Carol", users[2]["name"]);
                Assert.Null(users[0]["description"]);

                string json = db.ExecuteQueryAsSerialized(Select("d1b"));
                Assert.Contains("Bob", json);
                Assert.Contains("d1b", json);

                DataRowCollection columns = db.GetColumnInfo("auth_users").Tables[0].Rows;
                // Column info lists auth_users' columns in table order under COLUMN_NAME, and the
                // primary-key lookup returns login_id in its first row.
                Assert.Equal(new object[] { "login_id", "name", "password", "description" }, columns.Cast<DataRow>().Select(r => r["COLUMN_NAME"]));
                Assert.Equal("login_id", db.GetPrimaryKeys("auth_users").Tables[0].Rows[0]["COLUMN_NAME"]);

                // The first transaction commits Dave. The second inserts Eve and deletes Alice,
                // and its rollback undoes both, leaving Alice, Bob, Carol and Dave.
                db.BeginTransaction();
                db.ExecuteUpdate(Insert("d1d", "Dave", null));
                db.CommitTransaction();
                db.BeginTransaction();
                db.ExecuteUpdate(Insert("d1e", "Eve", null));
                db.ExecuteUpdate(new Command("delete from auth_users where login_id = 'd1a'"));
                db.RollbackTransaction();
            }
            finally { db.Close(); }
            // Read after Close through MariaDb.Scalar, which returns counts as long: 4 d1 rows are
            // left and Eve is absent.
            Assert.Equal(4L, MariaDb.Scalar("select count(*) from auth_users where login_id like 'd1%'"));
            Assert.Equal(0L, MariaDb.Scalar("select count(*) from auth_users where login_id = 'd1e'"));
        }

        [Fact]
        public void ErrorsBecomeConnectionExceptions()
        {
            Connection db = ConnectionFactory.GetConnectionByName("default");
            db.Open();
            try
            {
                Command bad = new Command("select nosuchcolumn from auth_users");
                // The driver error is wrapped with the server's error number and with the very
                // Command object that failed, as Assert.Same checks.
                ConnectionException e = Assert.Throws<ConnectionException>(() => db.ExecuteQuery(bad));
                Assert.Equal(1054, e.ErrorNumber);
                Assert.Same(bad, e.Commands[0]);
                Assert.Throws<ConnectionException>(() => db.ExecuteUpdate(Insert(null, "NoId", null)));
                // an error while the rows are read leaves the connection free for the next command
                Command failsOnSecondRow = new Command("select x, (select 1 from (select 1 as a union all select 2) t where x = 2) as y from (select 1 as x union all select 2) s");
                Assert.Throws<ConnectionException>(() => db.ExecuteQueryAsTableRows<User>(failsOnSecondRow));
                // A plain query after the failure has to succeed, which requires the failed
                // query's reader to have been released.
                Assert.Equal(1, (int)db.ExecuteScalar(new Command("select 1")));
            }
            finally { db.Close(); }

            Connection down = ConnectionFactory.GetConnectionByName("unreachable");
            // Open itself throws for the entry that cannot reach its server, and that failure is
            // also wrapped as ConnectionException.
            Assert.Throws<ConnectionException>(() => down.Open());
            // the default className: the SQL Server driver, no server here
            Connection sqlServer = ConnectionFactory.GetConnectionByName("sqlserver");
            // The sqlserver entry resolves to SqlServerConnection. Nothing listens for it, so Open
            // fails with the same wrapped exception.
            Assert.IsType<OBVITIX.Database.Driver.SqlServerConnection>(sqlServer);
            Assert.Throws<ConnectionException>(() => sqlServer.Open());
        }
    }
}
