using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Tests.Support;
using Xunit;

namespace Tests.Web
{
    /// <summary>
    /// The example site (examples/Web) once per test run: laid out in a /tmp folder with the built assemblies of this
    /// test's bin, then fastcgi-mono-server4 behind nginx (own config, daemon off) on free 127.0.0.1 ports, with the
    /// MariaDB of <see cref="MariaDb"/> for auto/. A shell stops both when the test process is gone.
    /// </summary>
    public static class WebSite
    {
        private static readonly object lockThis = new object();
        private static string url;
        public static string Dir { get; private set; }

        public static string Url(string path)
        {
            lock (lockThis)
            {
                if (url == null) Launch();
                return url + path;
            }
        }

        private static string Root([CallerFilePath] string file = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
        }

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
            foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        private static void Launch()
        {
            MariaDb.Start();
            string root = Root(), run = Path.Combine(Path.GetTempPath(), "obvitix-web-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Dir = Path.Combine(run, "site");
            Copy(Path.Combine(root, "examples", "Web"), Dir);
            File.Delete(Path.Combine(Dir, "run.sh"));
            File.Copy(Path.Combine(root, "003_Framework/src/pages/pageBase.js"), Path.Combine(Dir, "Scripts", "pageBase.js"));
            File.Copy(Path.Combine(root, "003_Framework/src/Framework/GARRATIA/AspxCommon/mime.types"), Path.Combine(Dir, "mime.types"));
            Directory.CreateDirectory(Path.Combine(Dir, "bin"));
            var site = new Regex(@"^(OBVITIX\.|GARRATIA\.|Message\.Resources|Newtonsoft\.|log4net|MySqlConnector|System\.|Microsoft\.Bcl\.|Microsoft\.Extensions\.|libkernel32)");
            foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(f => site.IsMatch(Path.GetFileName(f))))
                File.Copy(f, Path.Combine(Dir, "bin", Path.GetFileName(f)));

            int port = FreePort(), fcgi = FreePort();
            File.WriteAllText(Path.Combine(run, "nginx.conf"),
                "daemon off; pid " + run + "/nginx.pid; error_log " + run + "/nginx-error.log;\n"
                + "events { worker_connections 64; }\n"
                + "http { access_log off; client_body_temp_path " + run + "/b; fastcgi_temp_path " + run + "/f; proxy_temp_path " + run + "/p;"
                + " uwsgi_temp_path " + run + "/u; scgi_temp_path " + run + "/s;\n"
                + " server { listen 127.0.0.1:" + port + "; root " + Dir + ";\n"
                + "  location / { include /etc/nginx/fastcgi_params; fastcgi_param PATH_INFO \"\";"
                + " fastcgi_param SCRIPT_FILENAME $document_root$fastcgi_script_name; fastcgi_pass 127.0.0.1:" + fcgi + "; } } }\n");
            File.WriteAllText(Path.Combine(run, "run.sh"),
                "exec >" + run + "/server.log 2>&1 </dev/null\ncd " + Dir + "\n"
                + "fastcgi-mono-server4 --socket=tcp:127.0.0.1:" + fcgi + " --applications=/:" + Dir + " & m=$!\n"
                + "nginx -e " + run + "/nginx-error.log -c " + run + "/nginx.conf & n=$!\n"
                + "while kill -0 " + Process.GetCurrentProcess().Id + " 2>/dev/null && kill -0 $m 2>/dev/null && kill -0 $n 2>/dev/null; do sleep 1; done\n"
                + "kill $m $n 2>/dev/null; wait; rm -rf " + run + "\n");
            var info = new ProcessStartInfo("sh", Path.Combine(run, "run.sh")) { UseShellExecute = false };
            info.EnvironmentVariables["OBVITIX_MARIADB_PORT"] = MariaDb.Start().ToString();
            Process server = Process.Start(info);

            url = "http://127.0.0.1:" + port + "/";
            DateTime end = DateTime.Now.AddSeconds(120);
            while (true)
            {
                string error;
                try
                {
                    var b = new Browser();
                    b.Get("Field.aspx");
                    if (b.Status == HttpStatusCode.OK) break;
                    error = b.Status + " " + b.Html;
                }
                catch (WebException e) { error = e.Message; }
                if (DateTime.Now > end || server.HasExited)
                {
                    string log = File.Exists(Path.Combine(run, "server.log")) ? File.ReadAllText(Path.Combine(run, "server.log")) : "";
                    url = null;
                    throw new Exception("example site did not start: " + error + "\n" + log);
                }
                Thread.Sleep(500);
            }
        }

        /// <summary>The error log the site's trace listener writes (App_Data/*error.log).</summary>
        public static string ErrorLog()
        {
            var sb = new StringBuilder();
            foreach (string f in Directory.GetFiles(Path.Combine(Dir, "App_Data"), "*error.log"))
                using (var r = new StreamReader(new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    sb.Append(r.ReadToEnd());
            return sb.ToString();
        }
    }

    /// <summary>A browser of one user: cookies, the last page, and postbacks that send its hidden fields back.</summary>
    public class Browser
    {
        public CookieContainer Cookies = new CookieContainer();
        public string Html = "";
        public HttpStatusCode Status;
        public string ContentType;
        public byte[] Body;

        public string Get(string path)
        {
            return Send(Request(path, "GET"), null);
        }

        /// <summary>A postback of the last page's form with these name=value fields.</summary>
        public string Post(string path, params string[] fields)
        {
            string data = string.Join("&", Hidden().Concat(fields.Select(f => f.Split(new[] { '=' }, 2)))
                .Select(kv => Uri.EscapeDataString(kv[0]) + "=" + Uri.EscapeDataString(kv[1])));
            HttpWebRequest req = Request(path, "POST");
            req.ContentType = "application/x-www-form-urlencoded";
            return Send(req, Encoding.UTF8.GetBytes(data));
        }

        /// <summary>A postback of the last page's form with one file and these name=value fields.</summary>
        public string Upload(string path, string field, string fileName, byte[] content, params string[] fields)
        {
            string boundary = "----b" + Guid.NewGuid().ToString("N");
            var body = new MemoryStream();
            Action<string> write = s => { byte[] b = Encoding.UTF8.GetBytes(s); body.Write(b, 0, b.Length); };
            foreach (string[] kv in Hidden().Concat(fields.Select(f => f.Split(new[] { '=' }, 2))))
                write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + kv[0] + "\"\r\n\r\n" + kv[1] + "\r\n");
            write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field + "\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            body.Write(content, 0, content.Length);
            write("\r\n--" + boundary + "--\r\n");
            HttpWebRequest req = Request(path, "POST");
            req.ContentType = "multipart/form-data; boundary=" + boundary;
            return Send(req, body.ToArray());
        }

        private string[][] Hidden()
        {
            return Regex.Matches(Html, "<input type=\"hidden\" name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\"").Cast<Match>()
                .Select(m => new[] { m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value) }).ToArray();
        }

        private HttpWebRequest Request(string path, string method)
        {
            var req = (HttpWebRequest)WebRequest.Create(path.StartsWith("http") ? path : WebSite.Url(path));
            req.Method = method;
            req.CookieContainer = Cookies;
            req.Proxy = null;
            req.UserAgent = "Tests";
            req.Timeout = 120000;
            req.AllowAutoRedirect = false;
            return req;
        }

        private string Send(HttpWebRequest req, byte[] data)
        {
            if (data != null)
                using (Stream s = req.GetRequestStream()) s.Write(data, 0, data.Length);
            HttpWebResponse res;
            try { res = (HttpWebResponse)req.GetResponse(); }
            catch (WebException e) when (e.Response != null) { res = (HttpWebResponse)e.Response; }
            using (res)
            using (var ms = new MemoryStream())
            {
                res.GetResponseStream().CopyTo(ms);
                Status = res.StatusCode;
                ContentType = res.ContentType;
                Body = ms.ToArray();
            }
            Html = Encoding.UTF8.GetString(Body);
            return Html;
        }

        /// <summary>The text of the element with this id (a Label's span).</summary>
        public string Text(string id)
        {
            Match m = Regex.Match(Html, "id=\"" + id + "\"[^>]*>([^<]*)<");
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }
    }

    [CollectionDefinition("Web")]
    public class WebCollection { }
}
