/*
 * Turns a SqlException into text and XML. The short form uses the exception's top-level fields,
 * which SqlException takes from its first error. The full form, used for logging, adds details for
 * the errors after the first. HasError checks whether any error carries one of the numbers in
 * ErrorKindEnum. The XML form wraps the short message, the stack trace and the current user name.
 * Every method casts mException to SqlException, so the handler must only be given that type.
 */
using System;
using System.Text;
using System.Xml;
using System.Data.SqlClient;

namespace OBVITIX.ErrorHandler
{
    [Obsolete]
    public class SqlExceptionHandler : OBVITIX.ErrorHandler.ErrorHandler
    {
        /// <summary>
        /// HasError compares these values against SqlError.Number.
        /// </summary>
        public enum ErrorKindEnum
        {
            PrimaryKeyDuplicated = 2627,
            UniqueIndexDuplicated = 2601
        }

        public override string BuildMessage()
        {
            return this.BuildShortMessage();
        }

        /// <summary>
        /// The exception message appears twice, once on the first line and again at the end.
        /// </summary>
        private string BuildShortMessage()
        {
            StringBuilder message = new StringBuilder();
            SqlException ex = (SqlException)this.mException;

            message.Append("SQL 例外 " + ex.Message + "\r\n");
            message.Append("SERVER=" + ex.Server);
            message.Append(" STATE=" + ex.State);
            message.Append(" CODE=" + ex.ErrorCode);
            message.Append(" NUMBER =" + ex.Number);
            message.Append(" AT " + ex.Procedure + " LINE =" + ex.LineNumber.ToString() + "\r\n");
            message.Append(ex.Message + "\r\n");
            return message.ToString();
        }

        /// <summary>
        /// Checks every error in the collection, not only the first, and returns true on the first
        /// match.
        /// </summary>
        public bool HasError(ErrorKindEnum kind) {
            SqlException ex = (SqlException)this.mException;

            foreach (SqlError err in ex.Errors) {
                if (err.Number == (int)kind) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts at index 1 because the short message already shows the first error's fields. The
        /// break after appending means at most eleven further errors appear (indexes 1 to 11). Each
        /// entry ends with the exception-level message rather than the individual error's own
        /// message.
        /// </summary>
        private string BuildFullMessage()
        {
            string message = "";
            StringBuilder sb = new StringBuilder();
            SqlException ex = (SqlException)this.mException;

            sb.Append(this.BuildShortMessage());

            sb.Append("\r\n");

            if (ex.Errors.Count > 1) {
                sb.Append("Messages following:" + "\r\n");
                for(int i = 1; i < ex.Errors.Count; i++) {
                    SqlError err = ex.Errors[i];
                    sb.Append("SERVER=" + err.Server);
                    sb.Append(" STATE=" + err.State);
                    sb.Append(" CLASS=" + err.Class);
                    sb.Append(" NUMBER =" + err.Number);
                    sb.Append(" AT " + err.Procedure + " LINE =" + err.LineNumber + "\r\n");
                    sb.Append(ex.Message + "\r\n");
                    if (i > 10)
                        break;
                }
            }
            sb.Append("\r\n");

            message = sb.ToString();
            return message;
        }

        public override string BuildLogMessage()
        {
            return this.BuildFullMessage();
        }

        /// <summary>
        /// XmlNode形式による例外メッセージ生成
        /// </summary>
        /// <returns>Exceptionを表すエレメントのXmlNode</returns>
        public override XmlNode BuildMessageAsXmlNode()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement exceptionElement = doc.CreateElement("exception");

            XmlElement type = doc.CreateElement("type");

            XmlText typeText = doc.CreateTextNode(this.mException.GetType().FullName);

            type.AppendChild(typeText);

            exceptionElement.AppendChild(type);

            XmlElement message = doc.CreateElement("message");

            XmlCDataSection msgCData = doc.CreateCDataSection(this.BuildMessage());

            message.AppendChild(msgCData);

            exceptionElement.AppendChild(message);

            XmlElement stackTrace = doc.CreateElement("stackTrace");

            XmlCDataSection strCData = doc.CreateCDataSection(this.mException.StackTrace);

            stackTrace.AppendChild(strCData);

            exceptionElement.AppendChild(stackTrace);
            XmlElement user = doc.CreateElement("currentUser");

            // The currentUser element is emitted even when there is no user, left empty, so
            // consumers always find it.
            if (this.currentUser != null) {
                XmlText userText = doc.CreateTextNode(this.currentUser.Name);
                user.AppendChild(userText);
            }

            exceptionElement.AppendChild(user);

            return exceptionElement;
        }
    }
}
