/*
 * Formats an InvalidCastException as a fixed label, its message and CRLF; the log message is
 * identical.
 */
using System;
using System.Text;

namespace OBVITIX.ErrorHandler
{
    [Obsolete]
    public class InvalidCastExceptionHandler : OBVITIX.ErrorHandler.ErrorHandler
    {
        public override string BuildMessage()
        {
            string message = "";
            StringBuilder sb = new StringBuilder();
            // The cast fails with InvalidCastException when mException holds a different exception
            // type.
            InvalidCastException ex = (InvalidCastException)this.mException;

            sb.Append("INVALID CAST EXCEPTION ");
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
