/*
 * Starts one OpenLDAP server for the test process, with a fixed suffix and admin, and loads test
 * entries into it. Start calls Launch under a lock while no port is set. Launch writes slapd.conf
 * and an LDIF file, then starts slapd from a shell script that watches this process. It waits
 * until an admin bind succeeds and then adds the entries with ldapadd. The port is stored only
 * after ldapadd succeeds, so a failed launch leaves it zero and the next Start tries again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests.Support
{
    /// <summary>
    /// An OpenLDAP server of its own for this test run (Debian's slapd and ldap-utils): slapd.conf with an mdb database
    /// for dc=obvitix,dc=test in a /tmp folder, on 127.0.0.1 at a free port, admin cn=admin,dc=obvitix,dc=test / secret,
    /// and the entries given to Start (LDIF) added with ldapadd. The server stops when the test process ends.
    /// </summary>
    public static class Slapd
    {
        public const string Suffix = "dc=obvitix,dc=test", Admin = "cn=admin," + Suffix, AdminPassword = "secret";
        private static readonly object lockThis = new object();
        private static int port;
        /// <summary>
        /// Public so tests can reach the server's files, such as server.log, while it runs.
        /// </summary>
        public static string Dir { get; private set; }

        /// <summary>
        /// Only the first successful call's ldif is loaded; later calls return the running port and
        /// ignore their argument.
        /// </summary>
        public static int Start(string ldif)
        {
            lock (lockThis)
            {
                if (port == 0) Launch(ldif);
                return port;
            }
        }

        private static void Launch(string ldif)
        {
            Dir = Path.Combine(Path.GetTempPath(), "obvitix-slapd-" + Process.GetCurrentProcess().Id + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(Path.Combine(Dir, "data"));
            // maxsize caps the mdb map at 10485760 bytes (10 MiB), and the data files live in the
            // run's own folder.
            File.WriteAllText(Path.Combine(Dir, "slapd.conf"), "include /etc/ldap/schema/core.schema\ninclude /etc/ldap/schema/cosine.schema\n"
                + "include /etc/ldap/schema/inetorgperson.schema\nmodulepath /usr/lib/ldap\nmoduleload back_mdb\npidfile " + Dir + "/slapd.pid\n"
                + "database mdb\nmaxsize 10485760\nsuffix \"" + Suffix + "\"\nrootdn \"" + Admin + "\"\nrootpw " + AdminPassword + "\ndirectory " + Dir + "/data\n");
            // The suffix entry comes first and ends with a blank line, so the caller's LDIF begins
            // a new record.
            File.WriteAllText(Path.Combine(Dir, "entries.ldif"), "dn: " + Suffix + "\nobjectClass: dcObject\nobjectClass: organization\no: obvitix\ndc: obvitix\n\n" + ldif);

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int p = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string url = "ldap://127.0.0.1:" + p + "/";
            // the shell stops the server when this process is gone, however it ends
            File.WriteAllText(Path.Combine(Dir, "run.sh"), "exec >" + Dir + "/server.log 2>&1 </dev/null\n"
                + "slapd -f " + Dir + "/slapd.conf -h " + url + " -d 0 &\ns=$!\n"
                + "while kill -0 " + Process.GetCurrentProcess().Id + " 2>/dev/null && kill -0 $s 2>/dev/null; do sleep 1; done\n"
                + "kill $s 2>/dev/null; wait $s; rm -rf " + Dir + "\n");
            // slapd runs with -d 0, so it stays in the foreground and $! in run.sh is its own pid,
            // which the watch loop needs.
            Process server = Process.Start(new ProcessStartInfo("sh", Path.Combine(Dir, "run.sh")) { UseShellExecute = false });

            string args = "-x -H " + url + " -D " + Admin + " -w " + AdminPassword;
            DateTime end = DateTime.Now.AddSeconds(30);
            // ldapwhoami with a simple admin bind fails until slapd accepts connections. It is
            // retried every 200 ms for up to 30 seconds, and stops early if the shell exits.
            while (Run("ldapwhoami", args) != 0)
            {
                if (DateTime.Now > end || server.HasExited) throw new Exception("slapd did not start: " + File.ReadAllText(Path.Combine(Dir, "server.log")));
                Thread.Sleep(200);
            }
            if (Run("ldapadd", args + " -f " + Path.Combine(Dir, "entries.ldif")) != 0) throw new Exception("ldapadd failed");
            port = p;
        }

        private static int Run(string file, string args)
        {
            var info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(info))
            {
                p.StandardOutput.ReadToEnd();
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                // Both output streams are read and discarded; only the exit code reaches the
                // caller.
                return p.ExitCode;
            }
        }
    }
}
