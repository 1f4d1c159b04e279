/*
 * Builds fragments of JavaScript source text. Escape turns a string into the body of a
 * double-quoted literal, and Quote wraps that in quotes. Each DefineVariable overload builds a
 * "var" statement: int values are written as they are, strings are quoted through Quote, and any
 * other object is written as the output of JSONSerializer. SafeJSArgumentString uses a separate,
 * narrower escaping path.
 */
using System;
using System.Linq;
using System.Text;
using OBVITIX.Serializer;



namespace OBVITIX.Util
{
    public class JavaScriptUtil
    {
        /// <summary>
        /// JavaScriptの特殊文字をエスケープする
        /// </summary>
        /// <param name="s">対象文字列</param>
        /// <returns></returns>
        public static string Escape(string s)
        {
            // Null and empty both give "", so Quote(null) yields a pair of empty quotes.
            if (s == null || s.Length == 0)
            {
                return "";
            }
            char c;
            int i;
            int len = s.Length;
            // The capacity is only a starting size; the builder grows when escapes add characters.
            StringBuilder sb = new StringBuilder(len + 4);

            for (i = 0; i < len; i += 1)
            {
                c = s[i];
                // The '>' character is escaped as well. A single quote is not, so the output is
                // meant for double-quoted literals.
                if (c == '\\' || c == '"' || c == '>')
                {
                    sb.Append('\\');
                    sb.Append(c);
                }
                else if (c == '\b')
                    sb.Append("\\b");
                else if (c == '\t')
                    sb.Append("\\t");
                else if (c == '\n')
                    sb.Append("\\n");
                else if (c == '\f')
                    sb.Append("\\f");
                else if (c == '\r')
                    sb.Append("\\r");
                else
                {
                    if (c < ' ')
                    {
                        string t = "000" + ((int)c).ToString("x");
                        sb.Append("\\u" + t.Substring(t.Length - 4));
                    }
                    else
                    {
                        sb.Append(c);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// クォートで囲み文字列の先頭・末尾に付加し、JavaScriptの特殊文字をエスケープする
        /// </summary>
        /// <param name="s">対象文字列</param>
        /// <returns></returns>
        public static string Quote(string s)
        {
            return "\"" + JavaScriptUtil.Escape(s) + "\"";
        }

        /// <summary>
        /// JavaScript　変数宣言文を作成する（初期値があるもの）
        /// </summary>
        /// <param name="variableName">JavaScriptの変数名</param>
        /// <param name="initialValue">初期値</param>
        public static string DefineVariable(string variableName, int initialValue)
        {

            // The variable name is inserted as given, without any checks. For example, ("n", 5)
            // gives "var n = 5;".
            string variableDefine = string.Format("var {0} = {1};", variableName, initialValue);
            return variableDefine;
        }

        /// <summary>
        /// JavaScript　変数宣言文を作成する（初期値があるもの）
        /// </summary>
        /// <param name="variableName">JavaScriptの変数名</param>
        /// <param name="initialValue">初期値</param>
        public static string DefineVariable(string variableName, string initialValue)
        {

            string variableDefine = string.Format("var {0} = {1};", variableName, JavaScriptUtil.Quote(initialValue));

            return variableDefine;
        }

        /// <summary>
        /// JavaScript　変数宣言文を作成する（初期値があるもの）
        /// </summary>
        /// <param name="variableName">JavaScriptの変数名</param>
        /// <param name="initialValue">初期値</param>
        public static string DefineVariable(string variableName, Object initialValue)
        {
            // The runtime type of initialValue is read first, so it must not be null. Int and
            // string arguments bind to the more specific overloads above.
            JSONSerializer serialize = new JSONSerializer(initialValue.GetType());
            string s = serialize.Serialize(initialValue);

            string variableDefine = string.Format("var {0} = {1};", variableName, s);

            return variableDefine;
        }

        /// <summary>
        /// JavaScriptの引数として用いる文字列を安全化する
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string SafeJSArgumentString(string s)
        {
            s = StringUtil.DeleteEscapeSequence(s);

            // "\"をエスケープし、後から"を\付きでエスケープする
            return "\""+s.Replace(@"\", @"\\").Replace(@"""", @"\""")+"\"";
        }
    }
}
