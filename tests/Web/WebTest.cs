/*
 * Drives the example site over HTTP and checks its markup, client scripts, uploads and downloads,
 * control state over postbacks, logins and SOAP faults. Each test uses its own Browser objects, so
 * cookies and the last page's hidden fields belong to one browser. The site, its session state and
 * the MariaDB database are shared by the whole run. The Web collection keeps these tests from
 * running in parallel with one another.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Tests.Support;
using Xunit;

namespace Tests.Web
{
    /// <summary>W1-W5 through the example site (examples/Web) under fastcgi-mono-server4 and nginx.</summary>
    [Collection("Web")]
    public class WebTest
    {
        [Fact]
        public void W1_PageDecoratesInputsAndWritesClientClassAndCheckScript()
        {
            // The referer points at the site itself, so the first page counts as reached from the
            // same site.
            var b = new Browser { Referer = WebSite.Url("File.aspx") };
            string html = b.Get("Field.aspx?q=1");
            Assert.Contains("maxlength=\"20\" name=\"txtName\" id=\"txtName\" title=\"（必須）20文字以内\" onfocus=\"txtName_onFocus(this)\" onblur=\"txtName_onBlur(this)\" onchange=\"txtName_onChange(this)\"", html);
            Assert.Contains("id=\"txtAge\" onfocus=\"txtAge_onFocus(this)\"", html);
            Assert.Contains("Example.Customer.prototype={\"__Type\":\"Example.Customer\",\"name\":\"\",\"age\":20};", html);
            Assert.Contains("if(!CheckString(obj.value,20)){", html);
            Assert.Contains("if(!CheckDecimal(obj.value,10,0)){", html);
            Assert.Equal("3\u00a0/\u00a05ページ", b.Text("lblPage"));
            // the site's port (not 80) is kept in the rebuilt URL and does not fail a same-site referer; a foreign one is refused
            Assert.Equal("RebuildCurrentUrl=" + WebSite.Url("Field.aspx?q=1") + " isValidReferer=True", b.Text("lblReferer"));
            // This foreign Referer stays set for the requests below.
            b.Referer = "http://example.org/Field.aspx";
            b.Get("Field.aspx");
            Assert.EndsWith("isValidReferer=False", b.Text("lblReferer"));
            // the site reached as example.org: its own pages pass, another domain whose name ends with it does not
            b.Host = "example.org";
            b.Get("Field.aspx");
            Assert.EndsWith("isValidReferer=True", b.Text("lblReferer"));
            // A referer host that only ends with the site's host name is refused.
            b.Referer = "http://myexample.org/links.html";
            b.Get("Field.aspx");
            Assert.EndsWith("isValidReferer=False", b.Text("lblReferer"));

            // every function the emitted check scripts call is in the shipped pageBase.js
            string script = Regex.Match(html, "function txtName_check.*?(?=if\\(typeof)", RegexOptions.Singleline).Value;
            // Collects the distinct names of calls that start with a capital letter, in order of
            // first appearance, from txtName_check up to the first if(typeof. Assert.Equal then
            // checks that order too.
            string[] called = Regex.Matches(script, @"\b([A-Z]\w+)\(").Cast<Match>().Select(m => m.Groups[1].Value).Distinct().ToArray();
            Assert.Equal(new[] { "CheckRequired", "Trim", "CheckString", "ToNarrow", "CheckDecimal" }, called);
            // A fresh Browser fetches the script, so the form page's cookies and referer play no
            // part.
            string js = new Browser().Get("Scripts/pageBase.js");
            Assert.All(called, f => Assert.Contains("function " + f + "(", js));
        }

        [Fact]
        public void W2_UploadedFilesComeBackWithTheirContentType()
        {
            var b = new Browser();
            b.Get("File.aspx");
            // csv is 17 UTF-8 bytes: eight for the header line, two for 1 and the comma, six for
            // the two three-byte characters and one for the newline.
            byte[] csv = Encoding.UTF8.GetBytes("id,name\n1,山田\n"), png = { 0x89, 0x50, 0x4e, 0x47, 1, 2 }, other = { 7, 8, 9 };
            b.Upload("File.aspx", "fileUpload", "w2.csv", csv, "btnUpload=x");
            Assert.Equal("保存しました: w2.csv", b.Text("lblMessage"));
            b.Upload("File.aspx", "fileUpload", "w2.png", png, "btnUpload=x");
            b.Upload("File.aspx", "fileUpload", "w2.data", other, "btnUpload=x");
            // After the png and data uploads, the page holds a link to the png by name.
            Assert.Contains("File.aspx?name=w2.png", b.Html);
            // A part with an empty file name and no bytes gets a different message from a saved
            // file.
            b.Upload("File.aspx", "fileUpload", "", new byte[0], "btnUpload=x");
            Assert.Equal("ファイルを選んでください", b.Text("lblMessage"));

            b.Get("File.aspx?name=w2.csv");
            // Content type and body are checked in one assertion; each download's type follows the
            // extension of the saved name.
            Assert.Equal(new object[] { "text/csv", csv }, new object[] { b.ContentType, b.Body });
            b.Get("File.aspx?name=w2.png");
            Assert.Equal(new object[] { "image/png", png }, new object[] { b.ContentType, b.Body });
            // via=httpfile sends the same file by another path and must report the same type.
            b.Get("File.aspx?name=w2.csv&via=httpfile");
            Assert.Equal("text/csv", b.ContentType);
            // an unknown file type goes out as octet-stream, a missing file is not found
            b.Get("File.aspx?name=w2.data");
            Assert.Equal(new object[] { "application/octet-stream", other }, new object[] { b.ContentType, b.Body });
            b.Get("File.aspx?name=w2.none");
            Assert.Equal(HttpStatusCode.NotFound, b.Status);

            // HttpFile saves a file sent with its folder (a folder upload) under its own name in the upload folder
            b.Get("File.aspx");
            // The Get just before reloads the form, because the previous response was a file with
            // no hidden fields. The name carries a folder, yet the file is stored as w2h.csv and
            // the message gives its 17-byte length.
            b.Upload("File.aspx?via=httpfile", "fileUpload", "docs/w2h.csv", csv, "btnUpload=x");
            Assert.Equal("保存しました: " + csv.Length + " バイト", b.Text("lblMessage"));
            b.Get("File.aspx?name=w2h.csv");
            Assert.Equal(csv, b.Body);
        }

        [Fact]
        public void W1_MailtoUrlKeepsSpaces()
        {
            string url = null;
            ClientConfig.Keep(() => url = OBVITIX.AspxCommon.UIHelper.BuildMailtoUrl("a@example.org, b@example.org", "Hello world", "See you+1", "", ""));
            // Spaces become %20 rather than '+', and '+', ',' and '@' are escaped with lowercase
            // hex. The two empty arguments add nothing to the URL.
            Assert.Equal("mailto:?to=a%40example.org%2c%20b%40example.org&subject=Hello%20world&body=See%20you%2b1", url);
        }

        [Fact]
        public void W3_PanelsStyleSheetsAndControlsKeepStateOverPostback()
        {
            var b = new Browser();
            string html = b.Get("Controls.aspx");
            // The stylesheet links must appear in exactly this order.
            Assert.Equal(new[] { "/css/base.css", "/css/page.css", "/css/panel.css" },
                Regex.Matches(html, "<link rel=\"Stylesheet\" type=\"text/css\" href=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.Contains("<div id=\"popupPanel_BasePanel\" class=\"popuppanel\">", html);
            Assert.Contains("<div id=\"popupPanel_HeaderPanel\" class=\"hd\">", html);
            Assert.Contains("<div id=\"popupPanel_closeButton\" class=\"closebutton\">", html);
            Assert.Contains("<div id=\"overlayPanel_BasePanel\" class=\"overlaypanel\">", html);
            Assert.Contains("var popupPanel = $create( Example.Panel , { controlId :\"popupPanel\",helpUrl: \"~/Field.aspx\"", html);
            Assert.Contains("config : {modal : true,", html);
            Assert.Contains("$get(\"overlayPanel_BasePanel\")", html);
            Assert.Equal("agree=False red=False blue=False", b.Text("lblState"));
            Assert.Contains("<span id=\"chkAgree_Label\" class=\"CheckBoxEx_Label\" style=\"color:green;\"><label", html);
            Assert.Contains("<span id=\"rdoRed_Label\" class=\"RadioButtonEx_Label\" style=\"color:red;\"><label", html);

            // Sends the GET page's hidden fields with the checked box, the blue radio value and
            // the button name.
            b.Post("Controls.aspx", "chkAgree=chkAgree", "color=blue", "btnSend=x");
            Assert.Equal("agree=True red=False blue=True", b.Text("lblState"));
            Assert.Contains("name=\"chkAgree\" value=\"chkAgree\" checked", b.Html);
            Assert.Contains("name=\"color\" value=\"blue\" checked", b.Html);
            // The checkbox is left out, as a browser does for an unchecked box, so it comes back
            // unchecked.
            b.Post("Controls.aspx", "color=red", "btnSend=x");
            Assert.Equal("agree=False red=True blue=False", b.Text("lblState"));
            Assert.Contains("name=\"color\" value=\"red\" checked", b.Html);
        }

        private static void Login(Browser b, string page, string password)
        {
            b.Get(page);
            // The Get above supplies the page's hidden fields, which Post sends back with the
            // credentials.
            b.Post(page, "txtLoginId=nulluser", "txtPassword=" + password, "btnLogin=x");
        }

        [Fact]
        public void W4_SessionLogin()
        {
            var b = new Browser();
            Login(b, "Login.aspx", "wrong");
            Assert.Equal("ログインIDまたはパスワードが違います", b.Text("lblStatus"));
            Login(b, "Login.aspx", "nulluser");
            // On the login response itself User is still empty; the next request shows it.
            Assert.Equal("ログイン中: nulluser (User: )", b.Text("lblStatus"));
            b.Get("Login.aspx");
            Assert.Equal("ログイン中: nulluser (User: nulluser)", b.Text("lblStatus"));
            // A browser without cookies shares nothing with the logged-in one.
            var other = new Browser();
            other.Get("Login.aspx");
            Assert.Equal("未ログイン", other.Text("lblStatus"));

            b.Post("Login.aspx", "btnLogout=x");
            b.Get("Login.aspx");
            Assert.Equal("未ログイン", b.Text("lblStatus"));

            // the forms ticket lasts a minute: after it the login stays, the ticket's User does not
            Login(b, "Login.aspx", "nulluser");
            // 61 seconds, one past the ticket's minute.
            System.Threading.Thread.Sleep(61000);
            b.Get("Login.aspx");
            Assert.Equal("ログイン中: nulluser (User: )", b.Text("lblStatus"));
        }

        [Theory]
        [InlineData("Login.aspx")]
        [InlineData("auto/Login.aspx")]
        public void W4_InvalidatedUserStaysLoggedOutUntilNextLogin(string page)
        {
            // Runs once for the session page and once for the database-backed auto/ page.
            var b = new Browser();
            Login(b, page, "nulluser");
            var admin = new Browser();
            admin.Get(page);
            // Another browser invalidates nulluser by login id alone, with no password sent.
            admin.Post(page, "txtLoginId=nulluser", "btnInvalidate=x");
            Assert.Equal("無効にしました: nulluser", admin.Text("lblStatus"));
            b.Get(page);
            Assert.Equal("未ログイン", b.Text("lblStatus"));
            // The second Get shows the logout lasts beyond the first request after invalidation.
            b.Get(page);
            Assert.Equal("未ログイン", b.Text("lblStatus"));
            Login(b, page, "nulluser");
            b.Get(page);
            Assert.Equal("ログイン中: nulluser (User: nulluser)", b.Text("lblStatus"));
        }

        [Fact]
        public void W4_AutoLoginOverTheDatabase()
        {
            MariaDb.Start();
            // The table is emptied first, so the counts below see only this test's rows.
            MariaDb.Execute("delete from auth_auto_login");
            var b = new Browser();
            Login(b, "auto/Login.aspx", "wrong");
            Assert.Equal("ログインIDまたはパスワードが違います", b.Text("lblStatus"));
            Login(b, "auto/Login.aspx", "nulluser");
            Assert.Equal("ログイン中: nulluser (User: )", b.Text("lblStatus"));
            Assert.Equal(1L, Convert.ToInt64(MariaDb.Scalar("select count(*) from auth_auto_login where login_id = 'nulluser'")));

            // a new session with the ticket alone is logged in again (and gets a new ticket)
            var again = Ticket(b);
            // This browser holds only the AUTO_LOGIN cookie, so its login can come only from the
            // ticket.
            again.Get("auto/Login.aspx");
            Assert.StartsWith("ログイン中: nulluser", again.Text("lblStatus"));

            // an expired or a wrong ticket is no login
            MariaDb.Execute("update auth_auto_login set expire_date = '2000-01-01'");
            // Every row is now dated in the past, so the ticket copied from again is refused.
            var expired = Ticket(again);
            expired.Get("auto/Login.aspx");
            Assert.Equal("未ログイン", expired.Text("lblStatus"));
            var wrong = new Browser();
            // A ticket value that no row in the emptied and refilled table holds.
            wrong.Cookies.Add(new Uri(WebSite.Url("")), new Cookie("AUTO_LOGIN", "0123456789abcdef"));
            wrong.Get("auto/Login.aspx");
            Assert.Equal("未ログイン", wrong.Text("lblStatus"));

            // logout ends the login and removes its ticket
            Login(b, "auto/Login.aspx", "nulluser");
            b.Post("auto/Login.aspx", "btnLogout=x");
            // Logout deletes the row written by the login just before it.
            Assert.Equal(0L, Convert.ToInt64(MariaDb.Scalar("select count(*) from auth_auto_login where login_id = 'nulluser'")));
            b.Get("auto/Login.aspx");
            Assert.Equal("未ログイン", b.Text("lblStatus"));
        }

        private static Browser Ticket(Browser from)
        {
            var b = new Browser();
            Uri site = new Uri(WebSite.Url(""));
            // Copies only the site's AUTO_LOGIN cookie and leaves session cookies behind. The
            // source browser must hold that cookie.
            b.Cookies.Add(site, new Cookie("AUTO_LOGIN", from.Cookies.GetCookies(site)["AUTO_LOGIN"].Value));
            return b;
        }

        private static string Divide(int x, int y)
        {
            // A SOAP 1.1 envelope carrying the two operands. The SOAPAction header below names the
            // same operation in quotes.
            string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<Divide xmlns=\"http://example.org/garratia/\"><a>" + x + "</a><b>" + y + "</b></Divide></soap:Body></soap:Envelope>";
            var req = (HttpWebRequest)WebRequest.Create(WebSite.Url("Service.asmx"));
            req.Method = "POST";
            req.Proxy = null;
            req.ContentType = "text/xml; charset=utf-8";
            req.Headers["SOAPAction"] = "\"http://example.org/garratia/Divide\"";
            byte[] data = Encoding.UTF8.GetBytes(envelope);
            using (var s = req.GetRequestStream()) s.Write(data, 0, data.Length);
            HttpWebResponse res;
            // Error statuses come back as a WebException with a response and are read like a
            // success.
            try { res = (HttpWebResponse)req.GetResponse(); }
            catch (WebException e) when (e.Response != null) { res = (HttpWebResponse)e.Response; }
            // The result is the numeric status, a space and the body, such as 500 followed by the
            // fault.
            using (res)
            using (var r = new System.IO.StreamReader(res.GetResponseStream()))
                return (int)res.StatusCode + " " + r.ReadToEnd();
        }

        [Fact]
        public void W5_FailingWebMethodReturnsSoapFaultAndIsLogged()
        {
            // 10/2 and 9/-3 check plain results, including a negative one.
            Assert.Contains("<DivideResult>5</DivideResult>", Divide(10, 2));
            Assert.Contains("<DivideResult>-3</DivideResult>", Divide(9, -3));
            string fault = Divide(1, 0);
            Assert.StartsWith("500 ", fault);
            Assert.Contains("<faultcode>soap:Server</faultcode>", fault);
            // The fault detail names the exception type and carries its message in a CDATA
            // section.
            Assert.Contains("<detail><exception><type>System.DivideByZeroException</type><message><![CDATA[Attempted to divide by zero.]]></message>", fault);
            string log = WebSite.ErrorLog();
            // The failed call also reaches the site's error log as a SoapException. Line ends are
            // normalised to LF so the check holds for either newline.
            Assert.Contains("Exception:SoapException\nAttempted to divide by zero.", log.Replace("\r\n", "\n"));
            // A missing page is logged too, this time as an HttpException naming the path.
            new Browser().Get("none.aspx");
            Assert.Contains("Exception:HttpException\nThe file '/none.aspx' does not exist.", WebSite.ErrorLog().Replace("\r\n", "\n"));
        }
    }
}
