/*
 * Sends log lines to System.Diagnostics.Trace, either to one named listener or to all registered
 * listeners. Init takes the listener name from a "name=value" configuration string, and Write and
 * WriteCaptured then branch on whether that name is empty. Single entries are joined into a
 * tab-separated line by FormatMessage and passed with the level as the Trace category. Captured
 * entries are written field by field with a timestamp, and each batch ends with an empty line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using OBVITIX.Util;

namespace OBVITIX.Log
{
    /// <summary>
    /// System.Diagnostics.Trace を使ってデフォルトのリスナーを使ったログ書き込みを実現する
    /// </summary>
    public class DefaultLogWriter : LogWriter
    {
        /// <summary>
        /// リスナー名
        /// </summary>
        private string listenerName;

		/// <summary>初期化を行います</summary>
		/// <param name="configString">Configファイルの内容をＳｔｒｉｎｇ化したもの</param>
        public override void Init(string configString)
        {
            // Reset first, so a config string without a name key falls back to the global Trace
            // path.
            listenerName = "";

            string[] keyValue = StringUtil.SplitKeyValue(configString, "=");
            // Only the pair returned by SplitKeyValue is inspected, and its key must be exactly
            // "name".
            if (keyValue[0] == "name")
            {
                this.listenerName = keyValue[1];
            }
            return;
        }

        /// <summary>
        /// ログを出力する
        /// </summary>
        /// <param name="level">ログレベル</param>
        /// <param name="userId">ユーザーID</param>
        /// <param name="moduleName">モジュール名</param>
        /// <param name="methodName">メソッド名</param>
        /// <param name="message">メッセージ</param>
        public override void Write(LogLevel level, string userId, string moduleName, string methodName, string message)
        {
            if (listenerName != "")
            {
                // Trace.Listeners[name] returns null when no listener has that name, so the
                // configured name has to match a listener registered with Trace. The level string
                // is passed as the category, which the listener puts in front of the message.
                Trace.Listeners[listenerName].WriteLine(
                                                            this.FormatMessage(userId, moduleName, methodName, message),
                                                            level.ToString()
                                                        );
            }
            else
            {
                Trace.WriteLine(
                                    this.FormatMessage(userId, moduleName, methodName, message),
                                    level.ToString()
                                );
            }
        }

        /// <summary>
        /// キャプチャしたログのリストを書き込む
        /// </summary>
        /// <param name="items">キャプチャしたログのリスト</param>
        public override void WriteCaptured(IEnumerable<LogCaptureItem> items)
        {
            if (listenerName != "")
            {
                // Each item becomes one tab-separated line of time, level, user, module, method
                // and message.
                TraceListener listener = Trace.Listeners[listenerName];
                foreach (LogCaptureItem item in items)
                {
                    listener.Write(item.capturedTime.ToString("yyyy/MM/dd HH:mm:ss.ffffff"));
                    listener.Write("\t");
                    listener.Write(item.level.ToString());
                    listener.Write("\t");
                    listener.Write(item.userId);
                    listener.Write("\t");
                    listener.Write(item.moduleName);
                    listener.Write("\t");
                    listener.Write(item.methodName);
                    listener.Write("\t");
                    listener.Write(item.message.ToString());
                    listener.Write(Environment.NewLine);
                }
                // The trailing empty WriteLine separates one captured batch from the next.
                listener.WriteLine("");
            }
            else
            {
                // Same field layout as the named-listener branch, but sent to every Trace
                // listener.
                foreach (LogCaptureItem item in items)
                {
                    Trace.Write(item.capturedTime.ToString("yyyy/MM/dd HH:mm:ss.fff"));
                    Trace.Write("\t");
                    Trace.Write(item.level.ToString());
                    Trace.Write("\t");
                    Trace.Write(item.userId);
                    Trace.Write("\t");
                    Trace.Write(item.moduleName);
                    Trace.Write("\t");
                    Trace.Write(item.methodName);
                    Trace.Write("\t");
                    Trace.Write(item.message.ToString());
                    Trace.Write(Environment.NewLine);
                }
                Trace.WriteLine("");
            }
        }

        /// <summary>
        /// ログをあらかじめ指定した形式に整形する
        /// </summary>
        /// <param name="userId">ユーザーID</param>
        /// <param name="moduleName">モジュール名</param>
        /// <param name="methodName">メソッド名</param>
        /// <param name="message">メッセージ</param>
        /// <returns>整形したメッセージ</returns>
        private string FormatMessage(string userId, string moduleName, string methodName, string message)
        {
            // Null or empty parts are left out, but their tab stays, so the result always has
            // three tab-separated columns. The method is joined to the module with "#". For userId
            // "u1", module "Orders", method "Save" and message "done", the result is
            // "u1\tOrders#Save\tdone"; without a userId it starts with a tab.
            string ret = "";
            if (!string.IsNullOrEmpty(userId))
            {
                ret = ret + userId;
            }

            ret = ret + "\t";

            if (!string.IsNullOrEmpty(moduleName))
            {
                ret = ret + moduleName;
            }

            if (!string.IsNullOrEmpty(methodName))
            {
                ret = ret + "#" + methodName;
            }

            ret = ret + "\t" + message;

            return ret;
        }
    }
}
