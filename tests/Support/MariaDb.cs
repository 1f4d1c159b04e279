/*
 * Starts one MariaDB server for the whole test process and lets tests run raw SQL against its
 * database. Start takes a lock and calls Launch only while no port is set. Launch prepares a data
 * folder, starts mariadbd from a shell script that watches this process, and polls until a
 * connection opens. It then creates the database and loads schema.sql, and only after that
 * publishes the port in an environment variable. Scalar and Execute open a new connection for each
 * call and need Start to have run first, because Open builds its connection string from the port
 * field.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using MySqlConnector;
using Xunit;

namespace Tests.Support
{
    /// <summary>
    /// A MariaDB server of its own for this test run (SQL Server stand-in, stubs/MariaDb): mariadb-install-db into a
    /// /tmp datadir, mariadbd on 127.0.0.1 at a free port (sql_mode MSSQL, no grant tables), database "obvitix" with
    /// 005_GARRATIA/schema.sql loaded. The port goes to the environment variable OBVITIX_MARIADB_PORT, which the
    /// dataAccess urls of App.config name. The server stops when the test process ends.
    /// Call MariaDb.Start() before using a connection; put the test class in [Collection("MariaDb")].
    /// </summary>
    public static class MariaDb
    {
        public const string Database = "obvitix";
        private static readonly object lockThis = new object();
        /// <summary>
        /// Zero means no server yet. Launch sets it before polling because Open reads it. If the
        /// server fails to come up, Launch puts it back to zero so that a later Start tries again.
        /// </summary>
        private static int port;
        private static Process server;
        private static string dir;

        public static int Start()
        {
            lock (lockThis)
            {
                if (port == 0) Launch();
                return port;
            }
        }

        /// <summary>Runs SQL outside the framework (setup and checks).</summary>
        public static object Scalar(string sql)
        {
            using (var c = Open(Database))
                return new MySqlCommand(sql, c).ExecuteScalar();
        }

        public static void Execute(string sql)
        {
            using (var c = Open(Database))
                new MySqlCommand(sql, c).ExecuteNonQuery();
        }

        private static MySqlConnection Open(string database)
        {
            // Logs in as root with no password, which is accepted because mariadbd runs with
            // --skip-grant-tables.
            var c = new MySqlConnection("Server=127.0.0.1;Port=" + port + ";User ID=root;Database=" + database);
            c.Open();
            return c;
        }

        private static void Launch()
        {
            // The folder name carries the process id and eight hex digits of a new GUID, so two
            // test processes get different folders.
            dir = Path.Combine(Path.GetTempPath(), "obvitix-mariadb-" + Process.GetCurrentProcess().Id + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            string data = Path.Combine(dir, "data");
            Directory.CreateDirectory(data);
            // When the tests run as root, both mariadb-install-db and mariadbd get --user=root;
            // otherwise the option is left out.
            string user = Environment.UserName == "root" ? " --user=root" : "";
            Run("mariadb-install-db", "--no-defaults --datadir=" + data + " --skip-test-db --auth-root-authentication-method=normal" + user);

            // Binding to port 0 lets the system pick a free port. The listener is stopped at once
            // so that mariadbd can bind that number itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int p = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // the shell stops the server when this process is gone, however it ends
            string script = "exec >" + dir + "/server.log 2>&1 </dev/null\n"
                + "mariadbd --no-defaults --datadir=" + data + " --socket=" + dir + "/mysqld.sock --pid-file=" + dir + "/mysqld.pid"
                + " --bind-address=127.0.0.1 --port=" + p + " --skip-grant-tables --skip-name-resolve --sql-mode=MSSQL"
                + " --character-set-server=utf8mb4 --innodb-buffer-pool-size=16M" + user + " &\n"
                + "m=$!\n"
                + "while kill -0 " + Process.GetCurrentProcess().Id + " 2>/dev/null && kill -0 $m 2>/dev/null; do sleep 1; done\n"
                + "kill $m 2>/dev/null; wait $m; rm -rf " + dir + "\n";
            File.WriteAllText(Path.Combine(dir, "run.sh"), script);
            // run.sh sends all output to server.log and starts mariadbd in the background. Every
            // second it checks that both this test process and mariadbd are alive. When either is
            // gone, it kills the server, waits for it and deletes the folder.
            server = Process.Start(new ProcessStartInfo("sh", Path.Combine(dir, "run.sh")) { UseShellExecute = false });
            // On process exit or domain unload, Stop also kills mariadbd through its pid file,
            // without waiting for the shell loop.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Stop();

            port = p;
            // Polls the system database every 200 ms for up to 60 seconds. It gives up early if
            // the shell has exited, and the exception then carries server.log.
            DateTime end = DateTime.Now.AddSeconds(60);
            while (true)
            {
                try { using (Open("mysql")) break; }
                catch (MySqlException)
                {
                    if (DateTime.Now > end || server.HasExited) { port = 0; throw new Exception("mariadbd did not start: " + Log()); }
                    Thread.Sleep(200);
                }
            }
            using (var c = Open("mysql"))
                new MySqlCommand("CREATE DATABASE " + Database + " CHARACTER SET utf8mb4", c).ExecuteNonQuery();
            string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql"));
            // Removes -- comments up to the end of each line before splitting on ';'. schema.sql
            // must therefore keep ';' and '--' out of string literals and routine bodies. Blank
            // pieces, such as the text after the last ';', are skipped.
            schema = Regex.Replace(schema, "--[^\n]*", "");
            using (var c = Open(Database))
                foreach (string statement in schema.Split(';'))
                    if (statement.Trim() != "") new MySqlCommand(statement, c).ExecuteNonQuery();
            // Set only after the schema is loaded, so processes started afterwards inherit a port
            // whose database is ready.
            Environment.SetEnvironmentVariable("OBVITIX_MARIADB_PORT", port.ToString());
        }

        private static void Stop()
        {
            try
            {
                // Errors are swallowed because the pid file may not exist yet; the shell loop
                // still cleans up.
                string pid = File.ReadAllText(Path.Combine(dir, "mysqld.pid")).Trim();
                Process.Start(new ProcessStartInfo("kill", pid) { UseShellExecute = false }).WaitForExit();
            }
            catch (Exception) { }
        }

        private static string Log()
        {
            try { return File.ReadAllText(Path.Combine(dir, "server.log")); } catch (Exception) { return ""; }
        }

        private static void Run(string file, string args)
        {
            var info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(info))
            {
                // Standard output is read to the end before standard error. Both texts go into the
                // exception when the exit code is not zero.
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new Exception(file + " failed: " + output);
            }
        }
    }

    [CollectionDefinition("MariaDb")]
    public class MariaDbCollection { }
}
