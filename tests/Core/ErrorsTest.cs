/*
 * Checks that ErrorMessageBuilderFactory and the older ErrorHandlerFactory pick a builder or
 * handler by the exception's type, including an application exception whose builder is found by
 * naming convention. It also checks each builder's message text and that WriteLog reaches the
 * per-user and daily log files configured for the "Cfg" collection. SQL errors come from a real
 * connection refusal, because SqlException cannot be constructed directly.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using OBVITIX.Auth;
using OBVITIX.ErrorHandler;
using Xunit;

namespace Tests.Core
{
    // an application's own exception with its own builder, found by name (<exception>MessageBuilder in its assembly)
    public class OrderException : Exception
    {
        public OrderException(string message) : base(message) { }
    }

    /// <summary>
    /// BuildLogMessage reuses the display text, so log entries for this exception hold the same
    /// prefixed message.
    /// </summary>
    public class OrderExceptionMessageBuilder : ErrorMessageBuilder
    {
        /// <summary>
        /// mException is the exception the factory passed in; with OrderException("no stock") this
        /// yields "Order: no stock".
        /// </summary>
        public override string BuildMessage() { return "Order: " + mException.Message; }
        public override string BuildLogMessage() { return BuildMessage(); }
    }

    // C4: builders by exception, and WriteLog to every <log> entry of App.config
    [Collection("Cfg")]
    public class ErrorsTest
    {
        /// <summary>
        /// Binding to port 0 makes the OS pick a free port; stopping the listener leaves nothing
        /// listening there, so Open fails fast within the 1-second timeout with a genuine
        /// SqlException carrying a real Number.
        /// </summary>
        internal static SqlException RefusedSqlConnection()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return Assert.Throws<SqlException>(() => new SqlConnection("Data Source=127.0.0.1," + port + ";Connect Timeout=1;User ID=a;Password=b").Open());
        }

        /// <summary>
        /// Returns the exception thrown by the action, or null if it completes, so each factory
        /// gets a real exception with a stack trace.
        /// </summary>
        private static Exception Catch(Action a)
        {
            try { a(); } catch (Exception e) { return e; }
            return null;
        }

        [Fact]
        public void BuilderMessagesAndLog()
        {
            FormatException ex = Assert.Throws<FormatException>(() => int.Parse("abc"));
            // A fresh GUID-based id makes the user's log file unique to this run, so the Single()
            // lookup below cannot match an earlier run's file.
            User user = new User { Id = "e" + Guid.NewGuid().ToString("N"), Name = "Clerk" };
            ErrorMessageBuilder b = ErrorMessageBuilderFactory.GetInstance(ex, user);
            // The format builder wraps the message in a fixed header with a trailing CRLF, while
            // GetMessage returns the bare exception message.
            Assert.Equal(" FORMAT EXCEPTION  " + ex.Message + "\r\n", b.BuildMessage());
            Assert.Equal(ex.Message, b.GetMessage());
            Assert.Equal("Clerk", b.BuildMessageAsXmlNode(new XmlDocument()).SelectSingleNode("currentUser").InnerText);
            b.WriteLog();
            // cfg.user (DEBUG) takes it as an ERROR of this class and method; cfg.daily (INFO) too
            string log = File.ReadAllText(LogTest.UserFiles(user.Id, "cfg.*-ERROR-ErrorsTest-BuilderMessagesAndLog.log").Single());
            // Newlines are normalized first because the log writer uses Environment.NewLine while
            // the expected text uses CRLF.
            Assert.Contains("Exception:FormatException\r\n FORMAT EXCEPTION  " + ex.Message, log.Replace(Environment.NewLine, "\r\n"));
            Assert.Contains("StackTrace:", log);
            Assert.Contains("ErrorsTest#BuilderMessagesAndLog\tException:FormatException", LogTest.Daily());
        }

        [Fact]
        public void BuilderChosenForItsException()
        {
            Assert.IsType<FormatExceptionMessageBuilder>(ErrorMessageBuilderFactory.GetInstance(Catch(() => int.Parse("x"))));
            // Unboxing a boxed string as int throws InvalidCastException.
            Assert.IsType<InvalidCastExceptionMessageBuilder>(ErrorMessageBuilderFactory.GetInstance(Catch(() => { object o = "1"; int i = (int)o; })));
            SqlException sqle = RefusedSqlConnection();
            ErrorMessageBuilder sql = ErrorMessageBuilderFactory.GetInstance(sqle);
            Assert.IsType<SqlExceptionMessageBuilder>(sql);
            Assert.StartsWith("SQL 例外 " + sqle.Message, sql.BuildMessage());
            // The log variant adds the SQL error number, which the display message does not need
            // to carry.
            Assert.Contains(" NUMBER =" + sqle.Number, sql.BuildLogMessage());
            ErrorMessageBuilder other = ErrorMessageBuilderFactory.GetInstance(new ArgumentException("bad order"));
            // ArgumentException has no builder of its own, so the default builder is used and its
            // message is just the exception message.
            Assert.IsType<DefaultErrorMessageBuilder>(other);
            Assert.Equal("bad order", other.BuildMessage());
            // named in the errorHandler section; found by name in the exception's assembly
            Assert.IsType<FormatExceptionMessageBuilder>(ErrorMessageBuilderFactory.GetInstance(Catch(() => new Uri("::"))));
            Assert.Equal("Order: no stock", ErrorMessageBuilderFactory.GetInstance(new OrderException("no stock")).BuildMessage());
        }

        [Fact]
        public void ObsoleteHandlersChosenTheSameWay()
        {
            Assert.IsType<FormatExceptionHandler>(ErrorHandlerFactory.GetInstance(Catch(() => int.Parse("x"))));
            Assert.IsType<InvalidCastExceptionHandler>(ErrorHandlerFactory.GetInstance(Catch(() => { object o = "1"; int i = (int)o; })));
            Assert.IsType<SqlExceptionHandler>(ErrorHandlerFactory.GetInstance(RefusedSqlConnection()));
            // A per-run suffix keeps this message distinct from other runs' entries.
            string run = Guid.NewGuid().ToString("N");
            OBVITIX.ErrorHandler.ErrorHandler h = ErrorHandlerFactory.GetInstance(new ArgumentException("bad " + run));
            Assert.IsType<DefaultErrorHandler>(h);
            Assert.Equal("bad " + run, h.BuildMessage());
            h.WriteLog();
            // to the "default" log: here none, so the Trace writer, into the daily listener file
            Assert.Contains("\tErrorsTest#ObsoleteHandlersChosenTheSameWay\tException:ArgumentException", LogTest.Daily());
            // the section names a message builder, no handler: the default handler, still for the exception given
            Exception uri = Catch(() => new Uri("::"));
            // The handler's message equals the UriFormatException's own message, showing that the
            // fallback handler still wraps the exception passed in.
            Assert.Equal(uri.Message, ErrorHandlerFactory.GetInstance(uri).BuildMessage());
        }
    }
}
