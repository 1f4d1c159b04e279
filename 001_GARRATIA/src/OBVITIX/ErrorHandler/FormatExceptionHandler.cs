/*
 * Builds the text " FORMAT EXCEPTION " followed by the exception message and CRLF, and uses the
 * same text for logging.
 */
using System;
using System.Text;

namespace OBVITIX.ErrorHandler
{
    [Obsolete]
    public class FormatExceptionHandler : OBVITIX.ErrorHandler.ErrorHandler
    {
        public override string BuildMessage()
        {
            string message = "";
            StringBuilder sb = new StringBuilder();
            // The cast throws InvalidCastException if this handler was given any other exception
            // type.
            FormatException ex = (FormatException)this.mException;

            sb.Append(" FORMAT EXCEPTION ");
            sb.Append(" " + ex.Message + "\r\n");

            message = sb.ToString();
            return message;

        }

        public override string BuildLogMessage()
        {
            return this.BuildMessage();
        }
    }
}
