/*
 * Base for turning one exception into text and XML and for writing it to the configured logs. A
 * builder holds the exception in mException and, optionally, the user in currentUser; both are set
 * from inside the assembly. mException must be set before any method is called, since each reads
 * it. Subclasses supply the user-facing and log texts, which WriteLog and the XML builders pick up
 * through BuildMessage and BuildLogMessage.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Xml;
using OBVITIX.Auth;
using OBVITIX.Config;
using OBVITIX.Log;

namespace OBVITIX.ErrorHandler
{
    /// <summary>
    /// エラーメッセージ構築の基底クラス
    /// </summary>
    public abstract class ErrorMessageBuilder
    {
        /// <summary>
        /// 対象例外
        /// </summary>
        protected internal Exception mException;

        /// <summary>
        /// 現在のユーザ
        /// </summary>
        protected internal IUser currentUser = null;

        /// <summary>
        /// エラーメッセージ作成
        /// </summary>
        /// <returns>文字列</returns>
        public abstract string BuildMessage();

        /// <summary>
        /// ログ用メッセージ作成
        /// </summary>
        /// <returns>文字列</returns>
        public abstract string BuildLogMessage();

        #region コンストラクタ

        protected internal ErrorMessageBuilder()
        {
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 例外のメッセージ取得
        /// </summary>
        /// <returns>文字列</returns>
        public string GetMessage()
        {
            return mException.Message;
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        public virtual void WriteLog()
        {
            // Frame 2 skips this method and WriteLog(int), so the frame found is the code that
            // called WriteLog().
            WriteLog(2);
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        /// <param name="frame">呼出元のスタックフレーム位置</param>
        public virtual void WriteLog(int frame)
        {
            // Any failure, including a missing "log" section or an exception from BuildLogMessage,
            // is swallowed by the empty catch, so logging never throws to the caller.
            try
            {
                // The frame's declaring type names the logger and its method name goes into the
                // entry, so a frame count that is off by one names the wrong caller.
                StackFrame stackFrame = new StackFrame(frame, true);
                StringBuilder sbuf = new StringBuilder();
                sbuf.AppendLine("Exception:" + mException.GetType().Name);
                sbuf.AppendLine(BuildLogMessage());
                // Only one level of inner exception is written after this.
                sbuf.AppendLine("StackTrace:" + Environment.NewLine + mException.StackTrace);
                if (mException.InnerException != null)
                {
                    sbuf.AppendLine(mException.InnerException.Message);
                    sbuf.AppendLine("StackTrace:");
                    sbuf.AppendLine(mException.InnerException.StackTrace);
                }
                // The "log" section lists the log targets; each listed element gets its own logger
                // with the same text, so an empty list writes nothing.
                LogConfigSettingSection section = (LogConfigSettingSection)ConfigFactory.GetConfig().GetSection("log");
                Logger logger;
                foreach (LogConfigSettingElement element in section.LogConfigs)
                {
                    logger = LoggerFactory.GetLogger(element.Name, stackFrame.GetMethod().DeclaringType.Name);
                    logger.Error(currentUser, stackFrame.GetMethod().Name, sbuf.ToString());
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// エラーメッセージ作成
        /// </summary>
        /// <returns>XMLノード</returns>
        public virtual XmlNode BuildMessageAsXmlNode()
        {
            // A fresh document owns the returned node, so a caller that adds it to another
            // document must import it first.
            XmlDocument document = new XmlDocument();
            XmlElement exception = document.CreateElement("exception");

            XmlElement exceptionType = document.CreateElement("type");
            XmlText typeText = document.CreateTextNode(mException.GetType().FullName);
            exceptionType.AppendChild(typeText);
            exception.AppendChild(exceptionType);

            XmlElement exceptionMessage = document.CreateElement("message");
            // The text comes from the subclass's BuildMessage and sits in CDATA, so it is not
            // escaped.
            XmlCDataSection messageCData = document.CreateCDataSection(BuildMessage());
            exceptionMessage.AppendChild(messageCData);
            exception.AppendChild(exceptionMessage);

            XmlElement stackTrace = document.CreateElement("stackTrace");
            XmlCDataSection stackTraceCData = document.CreateCDataSection(mException.StackTrace);
            stackTrace.AppendChild(stackTraceCData);
            exception.AppendChild(stackTrace);

            return exception;
        }

        /// <summary>
        /// エラーメッセージ作成
        /// </summary>
        /// <param name="doc">XMLドキュメント</param>
        /// <returns>XMLノード</returns>
        public virtual XmlNode BuildMessageAsXmlNode(XmlDocument doc)
        {
            XmlElement exception = doc.CreateElement("exception");

            XmlElement exceptionType = doc.CreateElement("type");
            XmlText typeText = doc.CreateTextNode(mException.GetType().FullName);
            exceptionType.AppendChild(typeText);
            exception.AppendChild(exceptionType);

            XmlElement exceptionMessage = doc.CreateElement("message");
            XmlCDataSection messageCData = doc.CreateCDataSection(BuildMessage());
            exceptionMessage.AppendChild(messageCData);
            exception.AppendChild(exceptionMessage);

            XmlElement stackTrace = doc.CreateElement("stackTrace");
            XmlCDataSection stackTraceCData = doc.CreateCDataSection(mException.StackTrace);
            stackTrace.AppendChild(stackTraceCData);
            exception.AppendChild(stackTrace);

            // Unlike the overload without a document, this one adds a currentUser element, left
            // empty when no user is set.
            XmlElement user = doc.CreateElement("currentUser");
            if (currentUser != null)
            {
                XmlText userText = doc.CreateTextNode(currentUser.Name);
                user.AppendChild(userText);
            }
            exception.AppendChild(user);

            return exception;
        }

        #endregion
    }
}
