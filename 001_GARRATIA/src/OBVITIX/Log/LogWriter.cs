using System.Collections.Generic;

namespace OBVITIX.Log
{
    /// <summary>
    /// ログ出力クラス。出力先の種類と、出力先の初期化方法を規定するための抽象クラス
    /// </summary>
    public abstract class LogWriter
    {
        /// <summary>
        /// LogWriter インスタンスを初期化
        /// </summary>
        /// <param name="configString">初期化用文字列</param>
        public abstract void Init(string configString);

        /// <summary>
        /// ログを出力する
        /// </summary>
        /// <param name="level">ログレベル</param>
        /// <param name="userId">ユーザーID</param>
        /// <param name="moduleName">モジュール名</param>
        /// <param name="methodName">メソッド名</param>
        /// <param name="message">メッセージ</param>
        public abstract void Write(LogLevel level, string userId, string moduleName, string methodName, string message);
        
        /// <summary>
        /// キャプチャしたログのリストを書き込む
        /// </summary>
        /// <param name="items">キャプチャしたログのリスト</param>
        public virtual void WriteCaptured(IEnumerable<LogCaptureItem> items)
        {
            // The message is reset to empty for each item, so a null message never carries over
            // the previous item's text.
            string msg;
            foreach (LogCaptureItem item in items)
            {
                msg = "";
                if (item.message!=null)
                    msg=item.message.ToString();
                // Items are written one by one in enumeration order through the single-entry
                // Write.
                Write(item.level, item.userId, item.moduleName, item.methodName, msg);
            }
        }
    }
}
