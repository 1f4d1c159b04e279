/*
 * Sends exceptions that reach the top of a Windows Forms application to one handler object. SetUp
 * subscribes that object to the UI thread's exception event and to the current domain's
 * unhandled-exception event. Both handlers build an ErrorMessageBuilder from the factory, write
 * the log, and then call the subclass's ShowErrorMessage. applicationName defaults to the domain's
 * friendly name and is meant for display.
 */
using System;
using System.Windows.Forms;

namespace OBVITIX.Windows.ErrorHandler
{
    using OBVITIX.ErrorHandler;

    public abstract class ApplicationErrorHandler
    {
        protected string applicationName;

        public abstract void ShowErrorMessage(ErrorMessageBuilder builder);

        public ApplicationErrorHandler()
        {
            applicationName = AppDomain.CurrentDomain.FriendlyName;
        }

        public ApplicationErrorHandler(string applicationName)
        {
            this.applicationName = applicationName;
        }

        public static void SetUp(ApplicationErrorHandler handler)
        {
            // ThreadException receives exceptions thrown while Windows Forms dispatches UI events.
            // UnhandledException below covers exceptions raised elsewhere in the domain. Each
            // SetUp call adds another pair of subscriptions.
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(handler.Application_ThreadException);
            System.Threading.Thread.GetDomain().UnhandledException += new UnhandledExceptionEventHandler(handler.Application_UnhandledException);
        }

        public void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            ErrorMessageBuilder builder = ErrorMessageBuilderFactory.GetInstance(e.Exception);
            // The log is written before the message appears, so it exists while the modal box
            // waits for the user.
            builder.WriteLog();
            ShowErrorMessage(builder);
        }

        public void Application_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object; a thrown value that is not an Exception is
            // neither logged nor shown.
            Exception ex = e.ExceptionObject as Exception;

            if (ex != null)
            {
                ErrorMessageBuilder builder = ErrorMessageBuilderFactory.GetInstance(ex);
                builder.WriteLog();
                ShowErrorMessage(builder);
            }
        }
    }
}
