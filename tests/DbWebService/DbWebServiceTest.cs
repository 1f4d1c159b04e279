/*
 * Runs commands through the connection named DbWebService. Its requests go over HTTP to a local
 * web server started on the port from that entry's url, and the rows in dbws_items are checked
 * directly through MariaDb. The tests cover insert with commit, rollback, the mapping of a server
 * error to ConnectionException, and, with an HttpListener in the server's place, the body Open
 * sends for a user's connection. The static constructor makes one service proxy inside
 * ClientConfig.Keep before any instance exists. The instance constructor creates the table and
 * starts the server before each test.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using OBVITIX.Auth;
using OBVITIX.Database;
using OBVITIX.Database.Config;
using Tests.Support;
using Xunit;

namespace Tests.DbWebService
{
    /// <summary>
    /// D9: the dataAccess entry "DbWebService" (DbWebServiceReference) sends the commands over SOAP to the stand-in
    /// server of stubs/DbWebService (fastcgi-mono-server4 behind nginx, at the port of the entry's url), which runs
    /// them on the MariaDB stand-in.
    /// </summary>
    [Collection("MariaDb")]
    public class DbWebServiceTest
    {
        static DbWebServiceTest()
        {
            // Making the first proxy inside Keep means the configuration switch that the proxy
            // triggers happens while the client configuration is restored afterwards, so later
            // ConnectionConfigFactory reads still see the test config.
            ClientConfig.Keep(() => new OBVITIX.Database.DbWebServiceReference.DbWebService.DbWebService());
        }

        public DbWebServiceTest()
        {
            MariaDb.Start();
            MariaDb.Execute("CREATE TABLE IF NOT EXISTS dbws_items (id int NOT NULL PRIMARY KEY, name varchar(20) NOT NULL)");
            // Taking the port from the configured url keeps the started server and the connection
            // entry on the same port.
            int port = new Uri(ConnectionConfigFactory.GetConfig("DbWebService").Url).Port;
            WebServer.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DbWebService"), "/DbWebService", port,
                "DbWebService", "OBVITIX.Database.MariaDb");
        }

        private static Command Insert(int id, string name)
        {
            Command command = new Command("INSERT INTO dbws_items (id, name) VALUES (@id, @name)");
            command.SetParameter(new Parameter("@id", DbType.Int32, id));
            command.SetParameter(new Parameter("@name", DbType.String, name));
            return command;
        }

        private static long Count(string where)
        {
            // Convert.ToInt64 accepts whatever numeric type the count is boxed as. The where text
            // is concatenated into the SQL unescaped.
            return Convert.ToInt64(MariaDb.Scalar("SELECT COUNT(*) FROM dbws_items WHERE " + where));
        }

        [Fact]
        public void RowsGoInAndComeBackThroughTheService()
        {
            MariaDb.Execute("DELETE FROM dbws_items WHERE id IN (1, 2)");
            Connection connection = ConnectionFactory.GetConnectionByName("DbWebService");
            Assert.IsType<OBVITIX.Database.DbWebServiceReference.DbWebServiceReference>(connection);
            connection.Open();
            try
            {
                // Both inserts belong to one transaction, and the count afterwards reads through
                // MariaDb.Scalar rather than through the service.
                connection.BeginTransaction();
                Assert.Equal(1, connection.ExecuteUpdate(Insert(1, "one")));
                Assert.Equal(1, connection.ExecuteUpdate(Insert(2, "two")));
                connection.CommitTransaction();
                Assert.Equal(2, Count("id IN (1, 2)"));

                DataTable rows = connection.ExecuteQuery(new Command("SELECT id, name FROM dbws_items WHERE id IN (1, 2) ORDER BY id")).Tables[0];
                Assert.Equal(new object[] { "one", "two" }, new object[] { rows.Rows[0]["name"], rows.Rows[1]["name"] });
            }
            finally
            {
                connection.Close();
            }
        }

        [Fact]
        public void RollbackOverTheServiceLeavesNoRow()
        {
            MariaDb.Execute("DELETE FROM dbws_items WHERE id = 3");
            Connection connection = ConnectionFactory.GetConnectionByName("DbWebService");
            connection.Open();
            connection.BeginTransaction();
            connection.ExecuteUpdate(Insert(3, "three"));
            // The uncommitted row is visible to the same connection inside its transaction. After
            // the rollback the direct count is 0.
            Assert.Equal(1, connection.ExecuteQuery(new Command("SELECT id FROM dbws_items WHERE id = 3")).Tables[0].Rows.Count);
            connection.RollbackTransaction();
            connection.Close();
            Assert.Equal(0, Count("id = 3"));
        }

        [Fact]
        public void BadQueryFaultComesBackAsConnectionException()
        {
            Connection connection = ConnectionFactory.GetConnectionByName("DbWebService");
            connection.Open();
            try
            {
                // The service fault is turned into ConnectionException with the server's error
                // number and a message naming the missing table.
                ConnectionException e = Assert.Throws<ConnectionException>(() => connection.ExecuteQuery(new Command("SELECT * FROM dbws_missing")));
                Assert.Equal(1146, e.ErrorNumber); // MariaDB's number, carried in the fault's <exception> detail
                Assert.Contains("dbws_missing", e.Message);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>A listener in the server's place keeps what Open sends for a connection made for a user.</summary>
        [Fact]
        public void OpenSendsTheConnectionsUser()
        {
            string url = "http://127.0.0.1:" + WebServer.FreePort() + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // The background task takes exactly one request, reads its body and answers 500, so
            // Open fails without a real service behind it.
            Task<string> request = Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.StatusCode = 500;
                context.Response.Close();
                return body;
            });
            // The ClassName is copied from the DbWebService entry so the same connection type is
            // created, but its url points at the listener.
            var config = new ConnectionConfigElement { Name = "DbWebService", ClassName = ConnectionConfigFactory.GetConfig("DbWebService").ClassName, Url = url + "DbWebService.asmx" };
            Connection connection = ConnectionFactory.GetConnection(new User { Id = "alice", Name = "Alice" }, config);
            // ThrowsAny is used because only the failure matters here, not which exception the 500
            // reply produces.
            Assert.ThrowsAny<Exception>(() => connection.Open());
            listener.Stop();
            // request.Result waits for the listener task. The captured body must carry the
            // connection user's Id inside a user element.
            Assert.Contains("<user>alice</user>", request.Result);
        }
    }
}
