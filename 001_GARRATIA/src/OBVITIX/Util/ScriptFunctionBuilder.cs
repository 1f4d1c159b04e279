/*
 * Builds the text of one JavaScript function declaration from a name, argument names and
 * statements added one per line. GetScript writes the header, the collected statements, an extra
 * newline and the closing brace, and leaves the builder unchanged so it can be called again.
 */
using System;
using System.Text;

namespace OBVITIX.Util
{
    public class ScriptFunctionBuilder
    {
        private string mFunctionName = null;
        private string[]mArgs = null;
        private StringBuilder mBuilder = null;

        public ScriptFunctionBuilder(string functionName, string[] args)
        {
            mBuilder = new StringBuilder();
            mFunctionName = functionName;
            mArgs = args;
        }

        public void AppendStatement(string statement)
        {
            mBuilder.Append(statement + Environment.NewLine);
        }

        public string GetScript()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("function " + mFunctionName + "(");
            // Null args gives an empty parameter list; {"x","y"} gives (x,y) with no spaces.
            if (mArgs != null)
            {
                for (int c = 0; c < mArgs.Length; c++)
                {
                    if (c > 0) sb.Append(",");
                    sb.Append(mArgs[c]);
                }
            }
            sb.Append("){" + Environment.NewLine);
            sb.Append(mBuilder.ToString());
            sb.Append(Environment.NewLine);
            sb.Append("}" + Environment.NewLine);

            return sb.ToString();
        }
    }
}
