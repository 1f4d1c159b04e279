/*
 * Formats a FormatException as " FORMAT EXCEPTION " followed by its message and a CRLF, and uses
 * the same text for logging.
 */
using System;
using System.Text;

namespace OBVITIX.ErrorHandler
{
    /// <summary>
    /// フォーマット例外のビルダ実装
    /// </summary>
    public class FormatExceptionMessageBuilder : ErrorMessageBuilder
    {
        #region メソッド

        /// <summary>
        /// エラーメッセージ作成
        /// </summary>
        /// <returns>文字列</returns>
        public override String BuildMessage()
        {
            StringBuilder sbuf = new StringBuilder();
            // mException must be a FormatException; any other type makes this cast throw
            // InvalidCastException.
            FormatException fe = (FormatException)mException;
            sbuf.Append(" FORMAT EXCEPTION ");
            sbuf.Append(" " + fe.Message + "\r\n");
            return sbuf.ToString();
        }

        /// <summary>
        /// ログ用エラーメッセージ作成
        /// </summary>
        /// <returns>文字列</returns>
        public override String BuildLogMessage()
        {
            return BuildMessage();
        }
        #endregion
    }
}
