/*
 * Builds both texts from the held exception's Message, with BuildMessage falling back to "error"
 * if reading it throws.
 */
using System;

namespace OBVITIX.ErrorHandler
{
    /// <summary>
    /// エラーメッセージ構築のデフォルト実装
    /// </summary>
    public class DefaultErrorMessageBuilder : ErrorMessageBuilder
    {

        /// <summary>
        /// エラーメッセージ作成
        /// </summary>
        /// <returns>文字列</returns>
        public override string BuildMessage()
        {
            String message = "";

            try
            {
                // A null mException lands in the catch below and yields "error".
                message = mException.Message;
            }
            catch (Exception)
            {
                message = "error";
            }

            return message;
        }

        /// <summary>
        /// ログ用メッセージ作成
        /// </summary>
        /// <returns>文字列</returns>
        public override string BuildLogMessage()
        {
            // There is no fallback here, so a null mException throws to the caller.
            return mException.Message;
        }
    }
}
