/*
 * Accumulates JavaScript text and wraps it in a SCRIPT element on request. Append adds text as is,
 * AppendLine adds a newline after it, and AppendAlertBox adds an alert call whose message is
 * passed through JavaScriptUtil.Quote. GetScript can be called repeatedly, since it never clears
 * the buffer.
 */
using System;
using System.Text;

namespace OBVITIX.Util
{
    public class ClientScriptBuilder
    {
        protected StringBuilder ScriptBuilder;

        public ClientScriptBuilder()
        {
            ScriptBuilder = new StringBuilder();
        }

        public void Append(string statement)
        {
            ScriptBuilder.Append(statement);
        }

        public void AppendLine(string statement)
        {
            ScriptBuilder.Append(statement + Environment.NewLine);
        }

        public string GetScript()
        {
            return "<SCRIPT type=\"text/javascript\">" + ScriptBuilder.ToString() + "</SCRIPT>";
        }

        public string GetScript(string scriptType)
        {
            return "<SCRIPT type=\"" + scriptType + "\">" + ScriptBuilder.ToString() + "</SCRIPT>";
        }

        public void AppendAlertBox(string msg)
        {
            ScriptBuilder.Append("alert(" + JavaScriptUtil.Quote(msg) + ");" + Environment.NewLine);
        }
    }
}
