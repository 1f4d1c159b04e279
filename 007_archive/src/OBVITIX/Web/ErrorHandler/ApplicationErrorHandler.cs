using System;
using System.Security.Principal;

using OBVITIX.ErrorHandler;

namespace OBVITIX.Web.ErrorHandler
{
    /// <summary>
    /// エラー処理クラス
    /// <para lang="ja">
    ///  エラー処理クラス
    ///  ① エラー情報ログ出力
    /// </para>
    /// </summary>
    public class ApplicationErrorHandler 
    {
        /// <summary>
        /// エラー処理メイン
        /// </summary>
        /// <param name="ex"></param>
        public void HandleError(Exception ex)
        {
            // The exception is only logged; it is not rethrown, so the caller decides how to
            // continue.
            ErrorMessageBuilder eMsgBuilder = ErrorMessageBuilderFactory.GetInstance(ex);
            // ①ログ出力
            eMsgBuilder.WriteLog();
        }
    }
}
