/*
 * Shows each error in a modal OK box with an error icon and applicationName as the caption. The
 * body is the common resource's default exception text, then a blank line, then the builder's
 * message.
 */
using System.Text;
using System.Windows.Forms;
using OBVITIX.MessageResources;

namespace OBVITIX.Windows.ErrorHandler
{
    using OBVITIX.ErrorHandler;
    using OBVITIX.Windows.ErrorHandler;

    public class DefaultApplicationErrorHandler : ApplicationErrorHandler
    {
        public DefaultApplicationErrorHandler()
            : base()
        {
        }

        public DefaultApplicationErrorHandler(string applicationName)
            : base(applicationName)
        {
        }

        public override void ShowErrorMessage(ErrorMessageBuilder builder)
        {
            // The common resource set is fetched on every call, and its text is looked up by key.
            MessageResource resource = MessageResourceFactory.GetInstance(new string[] { "common" });
            string caption = applicationName;
            StringBuilder messageBuilder = new StringBuilder();
            messageBuilder.AppendLine(resource.GetString("EXCEPTION_DEFAULT_MESSAGE"));
            messageBuilder.AppendLine("");
            messageBuilder.AppendLine(builder.BuildMessage());

            MessageBox.Show(messageBuilder.ToString(),
                            caption,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
        }
    }
}
