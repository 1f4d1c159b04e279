/*
 * Turns a caught exception into a log entry and into an XML fragment for display. A concrete
 * subclass, obtained through ErrorHandlerFactory.GetInstance, holds the exception in mException
 * and optionally the user in currentUser. WriteLog and both BuildMessageAsXmlNode overloads read
 * that shared state, so mException must be set before any of them runs. Subclasses supply the
 * user-facing text (BuildMessage) and the log text (BuildLogMessage) separately;
 * DefaultErrorHandler returns the raw exception message for both.
 */
using System;
using System.Xml;
using System.Diagnostics;

using OBVITIX.Log;
using OBVITIX.Auth;

namespace OBVITIX.ErrorHandler
{
  /// <summary>
  /// エラーハンドラは、例外を永続化、表示のために最適な形に処理します。
  /// </summary>
  /// <remarks>
  /// エラーハンドリングは次の流れで行います。
  /// 例外を catchで受ける
  /// ErrorHandler.GetInstance()でハンドラを取得
  /// WriteLog()でログへの出力を行う
  /// ユーザに表示するメッセージは BuildMessageAsXmlNode()で作成し、
  /// MessageDialog.show()に渡す
  /// </remarks>
    [Obsolete]
    public abstract class ErrorHandler
    {
        /// <summary>
        /// Must be assigned before use, since every instance method below reads it.
        /// </summary>
        protected internal Exception mException;

        public abstract string BuildMessage();
        public abstract string BuildLogMessage();

        /// <summary>
        /// ErrorHandlerのインスタンスを作成します。
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        [Obsolete("ErrorHandlerFactory.GetInstance(Exception)を使用してください")]
        public static ErrorHandler GetInstance(Exception ex)
        {
            return ErrorHandlerFactory.GetInstance(ex);
        }

        /// <summary>
        /// Passed to the logger by WriteLog and written by the XmlDocument overload of
        /// BuildMessageAsXmlNode; null there yields an empty currentUser element.
        /// </summary>
        protected internal IUser currentUser = null;
        protected internal ErrorHandler() { }

        /// <summary>
        /// メッセージを取得します。
        /// </summary>
        /// <returns></returns>
        public string GetMessage()
        {
            return mException.Message;
        }

        /// <summary>
        /// 例外の種類、メッセージ、スタックトレースをログに書き込む
        /// </summary>
        public virtual void WriteLog()
        {
            try
            {
                // Frame 1 is the method that called WriteLog, so the logger's module name and the
                // logged method name describe the caller, not this class.
                StackFrame st = new StackFrame(1, true);
                Logger logger = LoggerFactory.GetLogger("default", st.GetMethod().DeclaringType.Name);
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine("Exception:" + mException.GetType().Name);
                sb.AppendLine(this.BuildLogMessage());
                sb.AppendLine("StackTrace:" + System.Environment.NewLine + mException.StackTrace);
                // Only one level of InnerException is written; deeper nested exceptions are not
                // walked.
                if (mException.InnerException != null)
                {
                    sb.AppendLine(mException.InnerException.Message);
                    sb.AppendLine("StackTrace:");
                    sb.AppendLine(mException.InnerException.StackTrace);
                }
                logger.Error(this.currentUser, st.GetMethod().Name, sb.ToString());
            }
            catch
            {
                //ここで例外が出てしまってはどうしようもないので何もしない。
            }
        }


        /// <summary>
        /// 表示用のXmlNodeを作成します。
        /// </summary>
        /// <returns></returns>
        public virtual XmlNode BuildMessageAsXmlNode()
        {
            // The returned element belongs to this new document but is not attached to it. To
            // insert it into another XmlDocument, the caller must import it with ImportNode or use
            // the overload below.
            XmlDocument doc = new XmlDocument();
            XmlElement eEx = doc.CreateElement("exception");

            XmlElement eExType = doc.CreateElement("type");
            XmlText t_eType = doc.CreateTextNode(mException.GetType().FullName);
            eExType.AppendChild(t_eType);
            eEx.AppendChild(eExType);

            XmlElement eMessage = doc.CreateElement("message");
            // The message and the stack trace go into CDATA sections, so characters such as < and
            // & need no escaping.
            XmlCDataSection t_message = doc.CreateCDataSection(this.BuildMessage());
            eMessage.AppendChild(t_message);
            eEx.AppendChild(eMessage);

            XmlElement eStackTrace = doc.CreateElement("stackTrace");
            XmlCDataSection t_stackTrace = doc.CreateCDataSection(mException.StackTrace);
            eStackTrace.AppendChild(t_stackTrace);
            eEx.AppendChild(eStackTrace);

            return eEx;
        }

        /// <summary>
        /// Builds the same element in the caller's document, so it can be appended there directly.
        /// It also adds a currentUser element holding the user's Name.
        /// </summary>
        public virtual XmlNode BuildMessageAsXmlNode(XmlDocument doc)
        {
            XmlElement eEx = doc.CreateElement("exception");

            XmlElement eExType = doc.CreateElement("type");
            XmlText t_eType = doc.CreateTextNode(mException.GetType().FullName);
            eExType.AppendChild(t_eType);
            eEx.AppendChild(eExType);

            XmlElement eMessage = doc.CreateElement("message");
            XmlCDataSection t_message = doc.CreateCDataSection(this.BuildMessage());
            eMessage.AppendChild(t_message);
            eEx.AppendChild(eMessage);

            XmlElement eStackTrace = doc.CreateElement("stackTrace");
            XmlCDataSection t_stackTrace = doc.CreateCDataSection(mException.StackTrace);
            eStackTrace.AppendChild(t_stackTrace);
            eEx.AppendChild(eStackTrace);

            XmlElement eCurrentUser = doc.CreateElement("currentUser");
            if (currentUser != null)
            {
                XmlText t_currentUser = doc.CreateTextNode(currentUser.Name);
                eCurrentUser.AppendChild(t_currentUser);
            }
            eEx.AppendChild(eCurrentUser);

            return eEx;
        }
    }

    /// <summary>
    /// ErrorHandlerの標準の実装です。 ほとんどのエラーはこれで処理されます
    /// </summary>
    /// <remarks>
    /// スーパークラスに例外出力機能を持たせるDefaultクラス
    /// アプリケーション側で参照する形を取る場合は永続化層でcatchして
    /// こちらのpublicメソッドを呼ぶようにします。
    /// アプリケーション固有の話を盛り込む場合はこのクラスを継承したものを
    /// 参照するようにし、Factoryを書き変えます。
    /// </remarks>
    [Obsolete]
    public class DefaultErrorHandler : ErrorHandler
    {
        public override string BuildMessage()
        {
            try
            {
                return mException.Message;
            }
            catch (Exception)
            {
                // Falls back to a fixed text if reading the message throws, for example when
                // mException was never set.
                return "error";
            }
        }
        public override string BuildLogMessage()
        {
            //ログには翻訳しない
            return mException.Message;
        }
    }
}
