/*
 * Gives tests the example site's address and error log, plus a small cookie-keeping HTTP client
 * that posts ASP.NET forms back. Url and ErrorLog go through Server, which starts MariaDB first
 * and then, once per run, a WebServer laid out by examples/Web/layout.sh with the site's
 * assemblies. Browser sends each request with its cookies, referer and optional Host header, and
 * does not follow redirects. It keeps the status, content type, body and text of the last
 * response. Post and Upload read that text's hidden fields and send them back with the given
 * fields.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Tests.Support;
using Xunit;

namespace Tests.Web
{
    /// <summary>
    /// The example site (examples/Web) once per test run on a <see cref="WebServer"/>, laid out by examples/Web/layout.sh as
    /// run.sh lays it out, and the MariaDB of <see cref="MariaDb"/> for auto/.
    /// </summary>
    public static class WebSite
    {
        public static string Url(string path)
        {
            return Server().Url + path;
        }

        private static WebServer Server([CallerFilePath] string file = "")
        {
            // MariaDB starts first, so its port variable is already set in this process when the
            // web servers start and inherit the environment.
            MariaDb.Start();
            // CallerFilePath gives the compile-time path of this source file,
            // tests/Web/WebSite.cs. Two steps up is therefore the folder that holds examples and
            // tests.
            string root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
            return WebServer.Start(Path.Combine(root, "examples", "Web"), "/", 0, dir =>
            {
                // layout.sh gets the target folder as its one argument, and a nonzero exit fails
                // the start.
                Process layout = Process.Start(new ProcessStartInfo("sh", "\"" + Path.Combine(root, "examples/Web/layout.sh") + "\" \"" + dir + "\"") { UseShellExecute = false });
                layout.WaitForExit();
                if (layout.ExitCode != 0) throw new Exception("examples/Web/layout.sh failed");
            }, "GARRATIA.Web", "Message.Resources", "OBVITIX.Database.MariaDb");
        }

        /// <summary>The error log the site's trace listener writes (App_Data/*error.log).</summary>
        public static string ErrorLog()
        {
            var sb = new StringBuilder();
            // Opened with FileShare.ReadWrite because the site may still hold the log open for
            // writing. Every App_Data file ending in error.log is appended.
            foreach (string f in Directory.GetFiles(Path.Combine(Server().SiteDir, "App_Data"), "*error.log"))
                using (var r = new StreamReader(new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    sb.Append(r.ReadToEnd());
            return sb.ToString();
        }
    }

    /// <summary>A browser of one user: cookies, the last page, and postbacks that send its hidden fields back.</summary>
    public class Browser
    {
        public CookieContainer Cookies = new CookieContainer();
        /// <summary>
        /// Sent as the Referer header of every request; null sends none.
        /// </summary>
        public string Referer;
        /// <summary>The Host header sent instead of the site's address (the request still goes to the site).</summary>
        public string Host;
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
            // Hidden fields of the last page go first, then the given ones. Each field splits at
            // its first '=', so "a=b=c" sends name a with value b=c. Both sides are
            // percent-escaped, with spaces as %20.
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
            // Each field becomes a form-data part, with its name and value written unescaped. The
            // file part comes last, followed by the closing boundary.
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
            // Finds only hidden inputs whose name starts with two underscores and whose attributes
            // come in exactly the order type, name, id, value. Values are HTML-decoded.
            return Regex.Matches(Html, "<input type=\"hidden\" name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\"").Cast<Match>()
                .Select(m => new[] { m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value) }).ToArray();
        }

        private HttpWebRequest Request(string path, string method)
        {
            // A path starting with http is used as given. Anything else is taken relative to the
            // site, which starts the site on first use.
            var req = (HttpWebRequest)WebRequest.Create(path.StartsWith("http") ? path : WebSite.Url(path));
            req.Method = method;
            req.CookieContainer = Cookies;
            req.Proxy = null;
            req.UserAgent = "Tests";
            req.Referer = Referer;
            if (Host != null) req.Host = Host;
            req.Timeout = 120000;
            // Redirects are not followed, so a test sees the redirect status itself. A null Proxy
            // sends the request straight to the local server.
            req.AllowAutoRedirect = false;
            return req;
        }

        private string Send(HttpWebRequest req, byte[] data)
        {
            if (data != null)
                using (Stream s = req.GetRequestStream()) s.Write(data, 0, data.Length);
            HttpWebResponse res;
            // Error statuses such as 404 or 500 arrive as a WebException with a response and are
            // kept like any other. Only a request with no response at all throws.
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
            // The body is decoded as UTF-8 whatever the content type. After a download, Html holds
            // no form, so a later Post needs a Get of the form first.
            Html = Encoding.UTF8.GetString(Body);
            return Html;
        }

        /// <summary>The text of the element with this id (a Label's span).</summary>
        public string Text(string id)
        {
            // Takes the text after the first tag whose id is exactly this one, up to the next '<'.
            // For a span holding 3&nbsp;/&nbsp;5, the result has a no-break space on each side of
            // the slash. Returns null when no such id is found.
            Match m = Regex.Match(Html, "id=\"" + id + "\"[^>]*>([^<]*)<");
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }
    }

    [CollectionDefinition("Web")]
    public class WebCollection { }
}
