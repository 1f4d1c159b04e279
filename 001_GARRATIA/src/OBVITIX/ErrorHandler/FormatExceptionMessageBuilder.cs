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
            String s = "";
            StringBuilder sbuf = new StringBuilder();
            FormatException fe = (FormatException)mException;
            sbuf.Append(" FORMAT EXCEPTION ");
            sbuf.Append(" " + fe.Message + "\r\n");
            s = sbuf.ToString();
            return s;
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
