/*
 * Checks error mail. ErrorMail.Send delivers a text built by ErrorMessage.FormatErrorMessage to a
 * local SmtpSink, whose port is first written into common.config. The test then checks the
 * envelope, the headers and the body. A second test checks the text produced for a SqlException.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using OBVITIX.ErrorMail;
using Tests.Support;
using Xunit;

namespace Tests.Core
{
    // C5: errorMail section of App.config, then errorMail section and system.net/mailSettings of common.config (App.config's appSetting common.config)
    [Collection("Cfg")]
    public class MailTest
    {
        // the sink's port into common.config, replaced at once so that no reader sees half a file
        private static void UseSmtpPort(int port)
        {
            // Every port="digits" attribute in the file is rewritten, not just the one for SMTP.
            string text = Regex.Replace(File.ReadAllText("common.config"), "port=\"\\d+\"", "port=\"" + port + "\"");
            File.WriteAllText("common.config.new", text);
            File.Replace("common.config.new", "common.config", null);
        }

        private static string Header(string data, string name)
        {
            // Takes the header block up to the first blank line. It joins folded lines (CRLF
            // followed by a space or tab) with one space, then returns the value after "name: ",
            // or "" when there is no such header. Data without a blank line makes Substring throw.
            string head = Regex.Replace(data.Substring(0, data.IndexOf("\r\n\r\n")), "\r\n[ \t]+", " ");
            return Regex.Match(head, "^" + name + ": (.*)$", RegexOptions.Multiline).Groups[1].Value.TrimEnd();
        }

        [Fact]
        public void ErrorGoesToTheRecipientsOfTheErrorMailSection()
        {
            Exception ex = Assert.Throws<FormatException>(() => int.Parse("twelve"));
            using (SmtpSink sink = new SmtpSink())
            {
                UseSmtpPort(sink.Port);
                ErrorMail.Send(ErrorMessage.FormatErrorMessage(ex));
                SmtpSink.Mail mail = sink.Mails.Single();
                Assert.Equal("batch@app.example", mail.From);
                Assert.Equal(new[] { "orders@app.example", "lead@app.example" }, mail.To);
                // The subject is expected to start with the machine name in angle brackets.
                Assert.Equal("<" + Environment.MachineName + ">Orders failed", Header(mail.Data, "Subject"));
                Assert.Contains("orders@app.example", Header(mail.Data, "To"));
                Assert.Contains("System.FormatException " + ex.Message, mail.Data);
                Assert.Contains("Please look at the nightly batch.", mail.Data);
                Assert.Contains("[StackTrace]", mail.Data);
                // The raw data is read as ASCII bytes and decoded as iso-2022-jp. The heading must
                // appear only after that decoding, which shows the body is sent in that 7-bit
                // encoding.
                Assert.Contains("[エラー内容]", Encoding.GetEncoding("iso-2022-jp").GetString(Encoding.ASCII.GetBytes(mail.Data)));
            }
            // no server: Send gives up quietly
            ErrorMail.Send("unsent");
        }

        [Fact]
        public void SqlErrorsAreListed()
        {
            // The expected text starts with the exception's full type name and message. A "[SQL
            // Server]" section follows, and its error entries are numbered from << 0 >>.
            SqlException sqle = ErrorsTest.RefusedSqlConnection();
            string text = ErrorMessage.FormatErrorMessage(sqle);
            Assert.StartsWith("System.Data.SqlClient.SqlException " + sqle.Message, text);
            Assert.Contains("[SQL Server]\r\nErrorCode=", text);
            Assert.Contains("<< 0 >>\r\n  Source=", text);
        }
    }
}
