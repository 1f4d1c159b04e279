/*
 * Formats an InvalidCastException as "INVALID CAST EXCEPTION " followed by its message and a CRLF;
 * BuildLogMessage returns the same text.
 */
using System;
using System.Text;

namespace OBVITIX.ErrorHandler
{
    #region クラス

    /// <summary>
    /// キャスト例外のビルダ実装
    /// </summary>
    public class InvalidCastExceptionMessageBuilder : ErrorMessageBuilder
    {
        #region メソッド

        /// <summary>
        /// エラーメッセージ作成
        /// </summary>
        /// <returns>文字列</returns>
        public override String BuildMessage()
        {
            StringBuilder sbuf = new StringBuilder();
            // mException must be an InvalidCastException or this cast throws; inside WriteLog that
            // exception is swallowed.
            InvalidCastException ice = (InvalidCastException)mException;
            sbuf.Append("INVALID CAST EXCEPTION ");
            sbuf.Append(" " + ice.Message + "\r\n");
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
    #endregion
}
