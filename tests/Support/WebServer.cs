/*
 * Runs an ASP.NET site from its own copy under the temp folder, with nginx in front of
 * fastcgi-mono-server4, once per site folder per test process. Start looks the site up in a static
 * dictionary under its lock and calls Launch only for a new one. Launch lays out the site and
 * fills bin from the test output folder by following assembly references. It then writes
 * nginx.conf and a shell script that starts both servers and watches this process, and polls the
 * URL until nginx gets an answer from the application. Log gathers the server output for failure
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace Tests.Support
{
    /// <summary>
    /// An ASP.NET site of its own for this test run: the site folder copied under /tmp, its bin/ filled with the named
    /// assemblies of the test output folder and all they reference from there (with *.dll.config and *.so), served by
    /// fastcgi-mono-server4 behind nginx on 127.0.0.1 (the port given, or a free one; fastcgi on a free one).
    /// Started once per site folder and run; both servers stop when the test process ends.
    /// A layout action, if given, lays the site out in the site folder instead of the plain copy.
    /// </summary>
    public class WebServer
    {
        /// <summary>
        /// Keyed by site folder only. A later Start for the same folder returns the first server,
        /// whatever virtual path, port or assemblies it passes.
        /// </summary>
        private static readonly Dictionary<string, WebServer> started = new Dictionary<string, WebServer>();

        /// <summary>http://127.0.0.1:port{virtualPath}/</summary>
        public string Url { get; private set; }
        public int Port { get; private set; }
        public string SiteDir { get; private set; }
        private string dir;

        public static WebServer Start(string site, string virtualPath, int port, params string[] assemblies)
        {
            return Start(site, virtualPath, port, null, assemblies);
        }

        public static WebServer Start(string site, string virtualPath, int port, Action<string> layout, params string[] assemblies)
        {
            lock (started)
            {
                WebServer server;
                if (!started.TryGetValue(site, out server))
                {
                    server = new WebServer();
                    // The trailing '/' is trimmed, so "/" becomes an empty path. SiteDir is then
                    // the nginx root itself, Url ends in the port and one '/', and fastcgi gets
                    // the application "/".
                    server.Launch(site, virtualPath.TrimEnd('/'), port, layout, assemblies);
                    started[site] = server;
                }
                return server;
            }
        }

        private void Launch(string site, string virtualPath, int port, Action<string> layout, string[] assemblies)
        {
            dir = Path.Combine(Path.GetTempPath(), "obvitix-web-" + Process.GetCurrentProcess().Id + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            string root = Path.Combine(dir, "root");
            SiteDir = root + virtualPath;
            // With a layout action, the action fills SiteDir instead of the copy; bin is created
            // afterwards either way. The plain copy skips bin and obj folders at every level.
            if (layout != null) layout(SiteDir); else CopyDir(site, SiteDir);
            string bin = Path.Combine(SiteDir, "bin");
            Directory.CreateDirectory(bin);
            string output = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string name in assemblies) CopyAssembly(output, bin, name);
            // Native libraries overwrite any the layout already put in bin.
            foreach (string so in Directory.GetFiles(output, "*.so")) File.Copy(so, Path.Combine(bin, Path.GetFileName(so)), true);

            int fastcgi = FreePort();
            // A port of 0 asks for a free one; the fastcgi port is always picked free.
            Port = port != 0 ? port : FreePort();
            Url = "http://127.0.0.1:" + Port + virtualPath + "/";
            // daemon off keeps nginx in the foreground, so the script's $! is its pid. The pid
            // file and temp folders stay in dir, and user root is added when the tests run as
            // root. Every request goes to fastcgi with an empty PATH_INFO.
            File.WriteAllText(Path.Combine(dir, "nginx.conf"), (Environment.UserName == "root" ? "user root;\n" : "")
                + "daemon off;\npid " + dir + "/nginx.pid;\nerror_log " + dir + "/nginx-error.log;\nevents { worker_connections 64; }\n"
                + "http {\n  access_log off;\n  client_body_temp_path " + dir + "/body;\n  fastcgi_temp_path " + dir + "/fastcgi;\n"
                + "  proxy_temp_path " + dir + "/proxy;\n  uwsgi_temp_path " + dir + "/uwsgi;\n  scgi_temp_path " + dir + "/scgi;\n"
                + "  server {\n    listen 127.0.0.1:" + Port + ";\n    root " + root + ";\n    location / {\n"
                + "      include /etc/nginx/fastcgi_params;\n      fastcgi_param HTTP_HOST $http_host;\n      fastcgi_param PATH_INFO \"\";\n"
                + "      fastcgi_param SCRIPT_FILENAME $document_root$fastcgi_script_name;\n      fastcgi_pass 127.0.0.1:" + fastcgi + ";\n    }\n  }\n}\n");
            // the shell stops both servers when this process is gone, however it ends
            string script = "exec >" + dir + "/server.log 2>&1 </dev/null\ncd " + SiteDir + "\n"
                + "fastcgi-mono-server4 --socket=tcp:127.0.0.1:" + fastcgi + " --applications=" + (virtualPath == "" ? "/" : virtualPath) + ":" + SiteDir + " &\nf=$!\n"
                + "nginx -c " + dir + "/nginx.conf &\nn=$!\n"
                + "while kill -0 " + Process.GetCurrentProcess().Id + " 2>/dev/null && kill -0 $f 2>/dev/null && kill -0 $n 2>/dev/null; do sleep 1; done\n"
                + "kill $f $n 2>/dev/null; wait; rm -rf " + dir + "\n";
            File.WriteAllText(Path.Combine(dir, "run.sh"), script);
            // run.sh starts in SiteDir and launches fastcgi and nginx in the background. It loops
            // while this process and both servers live, then kills both, waits and deletes dir.
            Process shell = Process.Start(new ProcessStartInfo("sh", Path.Combine(dir, "run.sh")) { UseShellExecute = false });

            // ready when nginx reaches the application (502 while fastcgi is not up yet); the first request starts it
            DateTime end = DateTime.Now.AddSeconds(120);
            while (true)
            {
                // Status stays 0 when no HTTP response came at all, such as on a refused
                // connection. 502 means nginx is up but fastcgi is not. Any other status,
                // including 404 and 500, counts as started.
                HttpStatusCode status = 0;
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(Url);
                    // Each try may take 60 seconds because the first request starts the
                    // application. The 120-second deadline is checked only between tries.
                    request.Timeout = 60000;
                    using (var response = (HttpWebResponse)request.GetResponse()) status = response.StatusCode;
                }
                catch (WebException e)
                {
                    if (e.Response != null) status = ((HttpWebResponse)e.Response).StatusCode;
                }
                if (status != 0 && status != HttpStatusCode.BadGateway) return;
                if (DateTime.Now > end || shell.HasExited) throw new Exception("web server did not start: " + Log());
                Thread.Sleep(300);
            }
        }

        private static void CopyAssembly(string output, string bin, string name)
        {
            string path = Path.Combine(output, name + ".dll");
            string target = Path.Combine(bin, name + ".dll");
            // An assembly absent from the output folder, such as a framework one, is skipped. One
            // already in bin is not copied again, which also ends cycles among references.
            if (!File.Exists(path) || File.Exists(target)) return;
            File.Copy(path, target);
            if (File.Exists(path + ".config")) File.Copy(path + ".config", target + ".config");
            // References are read with a reflection-only load, so their code does not run in the
            // test process. Each reference is then copied the same way in turn.
            foreach (AssemblyName reference in Assembly.ReflectionOnlyLoadFrom(path).GetReferencedAssemblies())
                CopyAssembly(output, bin, reference.Name);
        }

        private static void CopyDir(string from, string to)
        {
            Directory.CreateDirectory(to);
            // Files are copied without overwrite, so the target folder must not already hold them.
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string sub in Directory.GetDirectories(from))
                if (Path.GetFileName(sub) != "bin" && Path.GetFileName(sub) != "obj") CopyDir(sub, Path.Combine(to, Path.GetFileName(sub)));
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public string Log()
        {
            // Both files are read in one try, so if either is missing the result is empty.
            try { return File.ReadAllText(Path.Combine(dir, "server.log")) + File.ReadAllText(Path.Combine(dir, "nginx-error.log")); }
            catch (Exception) { return ""; }
        }
    }
}
