// Part of the SQL Server stand-in (stubs/MariaDb): turns the T-SQL forms the framework sends into what MariaDB runs.
// - SELECT TOP n ... becomes SELECT ... LIMIT n at the end of that SELECT (also inside parentheses).
// - A batch with declare / if / begin ... end or select @v = ... becomes one compound statement, BEGIN NOT ATOMIC ... END:
//   session variables stand for T-SQL's local ones (declare sets them to NULL, or to their initial value),
//   IF c [BEGIN] ... [END] [ELSE ...] becomes IF c THEN ... ELSE ... END IF;, select @v = x ... becomes select x into @v ....
//   Statements end at ';' or at a control word (IF, ELSE, BEGIN, END, DECLARE).
// - SQL Server's schema procedures (sp_columns, sp_pkeys, sp_sproc_columns) and ::fn_listextendedproperty are answered
//   from information_schema, with SQL Server's names for the columns they fill.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace OBVITIX.Database.Driver
{
    internal class TSql
    {
        public static readonly Dictionary<string, string> SystemProcedures = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
        {
            { "sp_columns", "SELECT TABLE_NAME, COLUMN_NAME, DATA_TYPE AS TYPE_NAME, COALESCE(CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION) AS LENGTH,"
                + " IF(IS_NULLABLE = 'YES', 1, 0) AS NULLABLE FROM information_schema.COLUMNS"
                + " WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table_name ORDER BY ORDINAL_POSITION" },
            { "sp_pkeys", "SELECT TABLE_NAME, COLUMN_NAME, ORDINAL_POSITION AS KEY_SEQ FROM information_schema.KEY_COLUMN_USAGE"
                + " WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table_name AND CONSTRAINT_NAME = 'PRIMARY' ORDER BY ORDINAL_POSITION" },
            { "sp_sproc_columns", "SELECT SPECIFIC_NAME AS PROCEDURE_NAME, CONCAT('@', PARAMETER_NAME) AS COLUMN_NAME, DATA_TYPE AS TYPE_NAME"
                + " FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE() AND SPECIFIC_NAME = @procedure_name ORDER BY ORDINAL_POSITION" },
        };

        private static readonly Regex ExtendedProperty = new Regex(@"::fn_listextendedproperty\s*\(\s*NULL\s*,\s*'user'\s*,\s*'dbo'\s*,\s*'table'\s*,\s*([^,\s]+)\s*,\s*'column'\s*,\s*default\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex SelectTop = new Regex(@"\bSELECT\s+TOP\s*(\(\s*)?(\d+)(?(1)\s*\))", RegexOptions.IgnoreCase);
        private static readonly Regex SelectAssign = new Regex(@"^select\s+(?=@\w+\s*=[^=])", RegexOptions.IgnoreCase);
        private static readonly string[] StatementEnd = { "if", "else", "begin", "end", "declare" };
        private static readonly string[] ConditionEnd = { "begin", "select", "update", "insert", "delete", "set", "declare", "if", "exec", "execute", "return" };

        public static string Rewrite(string text)
        {
            text = ExtendedProperty.Replace(text, m => "(SELECT COLUMN_NAME AS objname, 'MS_Description' AS name, COLUMN_COMMENT AS value"
                + " FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = " + m.Groups[1].Value + " AND COLUMN_COMMENT <> '')");
            Match top;
            while ((top = SelectTop.Match(text)).Success)
            {
                int end = new TSql(text, top.Index + top.Length).Read(new string[0]);
                text = text.Substring(0, top.Index) + "SELECT" + text.Substring(top.Index + top.Length, end - top.Index - top.Length).TrimEnd()
                    + " LIMIT " + top.Groups[2].Value + " " + text.Substring(end);
            }
            TSql batch = new TSql(text, 0);
            string body = batch.Statements(false);
            return batch.control && !batch.failed ? "BEGIN NOT ATOMIC\n" + body + "END" : text;
        }

        private readonly string text;
        private int pos;
        private bool control, failed;

        private TSql(string text, int pos)
        {
            this.text = text;
            this.pos = pos;
        }

        private string Statements(bool inBlock)
        {
            StringBuilder result = new StringBuilder();
            while (SkipSpace(true) && !(inBlock && Word() == "end"))
            {
                int at = pos;
                result.Append(Statement());
                if (pos == at) { failed = true; pos = text.Length; } // no T-SQL this reads: the text goes as it is
            }
            return result.ToString();
        }

        private string Statement()
        {
            SkipSpace(false);
            string word = Word();
            if (word == "declare")
            {
                control = true;
                pos += word.Length;
                StringBuilder result = new StringBuilder();
                foreach (string item in Split(ReadText(StatementEnd)))
                {
                    Match m = Regex.Match(item, @"^\s*(@\w+)[^=]*(=(.*))?$", RegexOptions.Singleline);
                    result.Append("SET " + m.Groups[1].Value + " = " + (m.Groups[2].Success ? m.Groups[3].Value.Trim() : "NULL") + ";\n");
                }
                return result.ToString();
            }
            if (word == "if")
            {
                control = true;
                pos += word.Length;
                string result = "IF " + ReadText(ConditionEnd) + " THEN\n" + Statement();
                int then = pos;
                if (SkipSpace(true) && Word() == "else")
                {
                    pos += 4;
                    return result + "ELSE\n" + Statement() + "END IF;\n";
                }
                pos = then;
                return result + "END IF;\n";
            }
            if (word == "begin")
            {
                control = true;
                pos += word.Length;
                string body = Statements(true);
                if (SkipSpace(false)) pos += 3;
                return "BEGIN\n" + body + "END;\n";
            }
            string statement = ReadText(StatementEnd);
            Match assign = SelectAssign.Match(statement);
            if (!assign.Success) return statement + ";\n";
            // select @a = x, @b = y from ... -> select x, y into @a, @b from ...
            control = true;
            string rest = statement.Substring(assign.Length);
            TSql list = new TSql(rest, 0);
            int from = list.Read(new[] { "from" });
            List<string> vars = new List<string>(), values = new List<string>();
            foreach (string item in Split(rest.Substring(0, from)))
            {
                Match m = Regex.Match(item, @"^\s*(@\w+)\s*=(.*)$", RegexOptions.Singleline);
                vars.Add(m.Groups[1].Value);
                values.Add(m.Groups[2].Value.Trim());
            }
            return "select " + string.Join(", ", values) + " into " + string.Join(", ", vars) + " " + rest.Substring(from) + ";\n";
        }

        /// <summary>Moves to the end of the current statement or condition: ';' or an unopened ')' or one of the stop words, all outside parentheses, strings and CASE ... END.</summary>
        private int Read(string[] stops)
        {
            int depth = 0, cases = 0;
            while (pos < text.Length)
            {
                char c = text[pos];
                if (depth == 0 && (c == ';' || c == ')')) break;
                string word = Word();
                if (word.Length > 0)
                {
                    if (depth == 0 && word == "case") cases++;
                    else if (depth == 0 && cases > 0 && word == "end") cases--;
                    else if (depth == 0 && cases == 0 && System.Array.IndexOf(stops, word) >= 0) break;
                    pos += word.Length;
                    continue;
                }
                if (c == '(') depth++;
                else if (c == ')') depth--;
                pos = Next(text, pos);
            }
            return pos;
        }

        private string ReadText(string[] stops)
        {
            int start = pos;
            return text.Substring(start, Read(stops) - start).Trim();
        }

        private static IEnumerable<string> Split(string list)
        {
            int depth = 0, start = 0;
            for (int i = 0; i < list.Length; i = Next(list, i))
            {
                if (list[i] == '(') depth++;
                else if (list[i] == ')') depth--;
                else if (depth == 0 && list[i] == ',')
                {
                    yield return list.Substring(start, i - start);
                    start = i + 1;
                }
            }
            yield return list.Substring(start);
        }

        /// <summary>Skips white space, comments and (if semicolons) ';'; false at the end of the text.</summary>
        private bool SkipSpace(bool semicolons)
        {
            while (pos < text.Length)
            {
                if (char.IsWhiteSpace(text[pos]) || (semicolons && text[pos] == ';')) pos++;
                else if (string.CompareOrdinal(text, pos, "--", 0, 2) == 0) { int eol = text.IndexOf('\n', pos); pos = eol < 0 ? text.Length : eol + 1; }
                else break;
            }
            return pos < text.Length;
        }

        /// <summary>The word (keyword, name or @variable) at the position, lower case, or "".</summary>
        private string Word()
        {
            int end = pos;
            while (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_' || text[end] == '@' || text[end] == '#')) end++;
            return text.Substring(pos, end - pos).ToLowerInvariant();
        }

        /// <summary>The index after the character at i, or after the whole string literal or [quoted name] that starts there.</summary>
        private static int Next(string s, int i)
        {
            char close = s[i] == '\'' ? '\'' : s[i] == '"' ? '"' : s[i] == '[' ? ']' : s[i] == '`' ? '`' : '\0';
            if (close == '\0') return i + 1;
            int end = s.IndexOf(close, i + 1);
            return end < 0 ? s.Length : end + 1;
        }
    }
}
