/*
 * Describes a SqlException. BuildMessage gives a short summary from the exception's own
 * properties, which reflect the first error in its Errors collection. BuildLogMessage adds details
 * of the later errors. HasError looks through every error number for a given kind, and the XML
 * form always includes a currentUser element. Each member casts mException to SqlException, so it
 * must hold one.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using System.Xml;

namespace OBVITIX.ErrorHandler
{
    /// <summary>
    /// SQLExceptionメッセージ構築クラス
    /// </summary>
    public class SqlExceptionMessageBuilder : ErrorMessageBuilder
    {

        #region メソッド

        /// <summary>
        /// エラーメッセージ構築
        /// </summary>
        /// <returns>文字列</returns>
        public override String BuildMessage()
        {
            return BuildShortMessage();
        }

        /// <summary>
        /// 短いメッセージ作成
        /// </summary>
        /// <returns>文字列</returns>
        private String BuildShortMessage()
        {
            StringBuilder sbuf = new StringBuilder();
            // A different exception type in mException makes this cast throw.
            SqlException sqle = (SqlException)mException;
            sbuf.Append("SQL 例外 " + sqle.Message + Environment.NewLine);
            sbuf.Append("SERVER=" + sqle.Server);
            sbuf.Append(" STATE=" + sqle.State);
            // ErrorCode is the HRESULT inherited from ExternalException, which is separate from
            // the SQL Server error Number on the next line.
            sbuf.Append(" CODE=" + sqle.ErrorCode);
            sbuf.Append(" NUMBER =" + sqle.Number);
            sbuf.Append(" AT " + sqle.Procedure + " LINE =" + sqle.LineNumber.ToString() + Environment.NewLine);
            sbuf.Append(sqle.Message + Environment.NewLine);
            return sbuf.ToString();
        }

        /// <summary>
        /// エラー種類指定
        /// </summary>
        /// <param name="kind">エラー種</param>
        /// <returns>有無</returns>
        public bool HasError(ErrorKindEnum kind)
        {

            SqlException sqle = (SqlException)mException;
            // Every error in the collection is checked, not only the first, so a duplicate-key
            // error that follows another error is still found.
            foreach (SqlError sqlError in sqle.Errors)
            {
                if (sqlError.Number == (int)kind)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// These values are compared with SqlError.Number in HasError.
        /// </summary>
        public enum ErrorKindEnum
        {
            PrimaryKeyDuplicated = 2627,
            UniqueIndexDuplicated = 2601
        }

        /// <summary>
        /// FULLメッセージ作成
        /// </summary>
        /// <returns>文字列</returns>
        private String BuildFullMessage()
        {
            StringBuilder sbuf = new StringBuilder();
            SqlException sqle = (SqlException)mException;
            sbuf.Append(BuildShortMessage());
            sbuf.Append(Environment.NewLine);

            // The short message already covers the first error, so the loop starts at index 1 and
            // runs only when there are two or more errors.
            if (sqle.Errors.Count > 1)
            {
                sbuf.Append("Messages following:" + Environment.NewLine);
                int i = 0;
                for (i = 1; i < sqle.Errors.Count; i++)
                {
                    SqlError sqlError = sqle.Errors[i];
                    sbuf.Append("SERVER=" + sqlError.Server);
                    sbuf.Append(" STATE=" + sqlError.State);
                    sbuf.Append(" CLASS=" + sqlError.Class);
                    sbuf.Append(" NUMBER =" + sqlError.Number);
                    sbuf.Append(" AT " + sqlError.Procedure + " LINE =" + sqlError.LineNumber + Environment.NewLine);
                    sbuf.Append(sqle.Message + Environment.NewLine);
                    // The check comes after the append, so at most indices 1 through 11 are
                    // written; e.g. 20 errors give 11 extra entries.
                    if (i > 10)
                    {
                        break;
                    }
                }
            }
            sbuf.Append(Environment.NewLine);
            return sbuf.ToString();
        }

        /// <summary>
        /// ログ用メッセージ作成
        /// </summary>
        /// <returns>文字列</returns>
        public override String BuildLogMessage()
        {
            return BuildFullMessage();
        }

        /// <summary>
        /// エラーメッセージ作成
        /// </summary>
        /// <returns>XMLノード</returns>
        public override XmlNode BuildMessageAsXmlNode()
        {
            // Matches the base no-argument form but adds a currentUser element, left empty when no
            // user is set.
            XmlDocument document = new XmlDocument();
            XmlElement exception = document.CreateElement("exception");
            {
                XmlElement exceptionType = document.CreateElement("type");
                XmlText typeText = document.CreateTextNode(mException.GetType().FullName);
                exceptionType.AppendChild(typeText);
                exception.AppendChild(exceptionType);

                XmlElement exceptionMessage = document.CreateElement("message");
                XmlCDataSection messageCData = document.CreateCDataSection(BuildMessage());
                exceptionMessage.AppendChild(messageCData);
                exception.AppendChild(exceptionMessage);

                XmlElement stackTrace = document.CreateElement("stackTrace");
                XmlCDataSection stackTraceCData = document.CreateCDataSection(mException.StackTrace);
                stackTrace.AppendChild(stackTraceCData);
                exception.AppendChild(stackTrace);

                XmlElement user = document.CreateElement("currentUser");
                if (currentUser != null)
                {
                    XmlText userText = document.CreateTextNode(currentUser.Name);
                    user.AppendChild(userText);
                }
                exception.AppendChild(user);
            }

            return exception;
        }
        #endregion
    }
}
