/*
 * Renders text templates containing [% ... ] tags. TemplateTextParser holds the template text and
 * a keyword dictionary; parse builds a Document tree, and getText walks that tree substituting
 * values. Document.parse scans left to right, turning plain runs into TextElement and handing each
 * tag to TagParser, which splits it into a name and space-separated attributes and picks the
 * Element subclass. Repeat and If elements parse their own bodies recursively up to their matching
 * end tag, so nesting follows tag order. Values are looked up only when getText runs, and Repeat
 * bodies see only the current row's dictionary.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.IO;

namespace OBVITIX.TemplateTextParser
{
    /// <summary>
    /// テンプレートに差し込む置換文字を処理するテンプレート処理エンジン　本体クラス
    /// </summary>
    public class TemplateTextParser
    {
        /// <summary>
        /// Template source, which parse reads from offset 0. The parameterless constructor leaves
        /// it empty, and that parses to a Document with no children that renders as an empty
        /// string.
        /// </summary>
        private String templateText;
        /// <summary>
        /// Public map from tag keys to values. Entries may be plain objects, IList values for List
        /// tags, or List&lt;Dictionary&lt;string, object&gt;&gt; rows for Repeat blocks; the map is
        /// consulted only at getText time.
        /// </summary>
        public Dictionary<String, object> keywordDictionary;
        /// <summary>
        /// Parsed tree, which stays null until parse or getText runs; getText, getDocument and dump
        /// all depend on it.
        /// </summary>
        private Document doc;

        /// <summary>
        /// テンプレート解析を行うクラス　コンストラクタ
        /// </summary>
        public TemplateTextParser()
        {
            templateText = "";
            keywordDictionary = new Dictionary<String, object>();
        }
        /// <summary>
        /// テンプレート解析を行うクラス　コンストラクタ
        /// </summary>
        /// <param name="s">変換対象のテンプレート</param>
        public TemplateTextParser(string s)
        {
            templateText = s;
            keywordDictionary = new Dictionary<String, object>();
        }

        /// <summary>
        /// 変換対象のテンプレートの解析を行う
        /// </summary>
        /// <remarks>
        /// このメソッドを呼ばない場合、getText()の呼び出し時に解析される
        /// </remarks>
        public void parse()
        {
            // A fresh Document is built on every call, so calling parse again discards the
            // previous tree and re-reads templateText.
            this.doc = new Document();
            this.doc.parse(templateText, 0);
        }
        /// <summary>
        /// テンプレートの解析を開始する
        /// </summary>
        /// <remarks>
        /// 開始したテンプレートを整えた後、getText()を呼び出すと
        /// 変換されたテンプレートが返る
        /// </remarks>
        public void parseStart()
        {
            // Only delegates to parse, so both names build the same tree.
            this.parse();
        }

        /// <summary>
        /// 解析したテンプレートに文字を反映させて、
        /// 変換された文章を返す
        /// </summary>
        /// <remarks>
        /// 解析されていない場合はparse()を呼び出してから変換する
        /// </remarks>
        /// <returns>
        /// 置換文字列を差し込まれた文章
        /// </returns>
        public String getText()
        {
            // Parsing happens lazily and only once; later calls reuse the tree and re-read only
            // keywordDictionary. Values added after the first getText therefore still appear on
            // the next call without re-parsing.
            if (doc == null) parse();
            return doc.getText(keywordDictionary);
        }

        /// <summary>
        /// keywordDictionaryに値を追加する
        /// </summary>
        /// <remarks>
        /// keywordDictionaryは任意の値を入れることができ、
        /// 出力時にはToString()がコールされる
        /// <br/>
        /// また、日付型等は書式を指定することで任意の文字列に変換して出力することが可能
        /// <example>
        /// テンプレート<para/>
        /// [%Keyword:birthDay format=&quot;yyyy-MM-dd&quot;]
        /// <br/>
        /// </example>
        /// また、配列やList型などのIListは
        /// <example>
        /// テンプレート<para/>
        /// [%List:arrayValue delimiter=&quot;|&quot;]
        /// </example>
        /// のように、区切り文字を挟んで出力することが可能である
        /// <br/>
        /// また、[%Repeat] ～ [%EndRepeat]を使う場合はList＜Dictionary＜string, object＞＞型にする
        /// </remarks>
        /// <param name="dict">置き換え対象のキー値ペア</param>
        public void addKeywordDictionary(Dictionary<String, object> dict)
        {
            // Entries are copied one by one through the indexer, so keys already present are
            // overwritten and keys absent from dict are left untouched.
            Dictionary<String, object>.Enumerator itr = dict.GetEnumerator();
            while (itr.MoveNext())
            {
                KeyValuePair<string,object> entry = itr.Current;
                this.keywordDictionary[entry.Key] = entry.Value;
            }
        }

        /// <summary>
        /// keywordDictionaryにキー＆値を追加する
        /// </summary>
        /// <remarks>
        /// keywordDictionaryは任意の値を入れることができ、
        /// 出力時にはToString()がコールされる
        /// <br/>
        /// また、日付型等は書式を指定することで任意の文字列に変換して出力することが可能
        /// <example>
        /// テンプレート<para/>
        /// [%Keyword:birthDay format=&quot;yyyy-MM-dd&quot;]
        /// <br/>
        /// </example>
        /// また、配列やList型などのIListは
        /// <example>
        /// テンプレート<para/>
        /// [%List:arrayValue delimiter=&quot;|&quot;]
        /// </example>
        /// のように、区切り文字を挟んで出力することが可能である
        /// <br/>
        /// また、[%Repeat] ～ [%EndRepeat]を使う場合はList＜Dictionary＜string, object＞＞型にする
        /// </remarks>
        /// <param name="keyword">置き換え対象のキー</param>
        /// <param name="value">値</param>
        public void addKeyword(String keyword, object value)
        {
            this.keywordDictionary[keyword] = value;
        }

        /// <summary>
        /// [%Repeat:repeatName] ～ [%EndRepeat]記法で繰り返す行に
        /// キーと値を追加する
        /// <br/>
        /// seq番目の行が存在すればその行に追加し、
        /// seqが負または行数以上の場合は新しい行を末尾に追加する
        /// <br/>
        /// 例えば、0番の行の場合
        /// <br/>
        /// addRepeatKeyword("items",0,"name",value)
        /// <br/>
        /// のように記述する
        /// </summary>
        /// <param name="repeatName">Repeatのキー</param>
        /// <param name="seq">繰り返し位置</param>
        /// <param name="keyword">対象キー</param>
        /// <param name="value">値</param>
        public void addRepeatKeyword(String repeatName, int seq, String keyword, object value)
        {
            List<Dictionary<string,object>> ret = null;
            Dictionary<string, object> row = null;
            // When repeatName is new, a one-row list is created and seq is ignored, so the keyword
            // always lands in row 0.
            if (!this.keywordDictionary.ContainsKey(repeatName))
            {
                ret = new List<Dictionary<string, object>>();
                row = new Dictionary<string, object>();
                ret.Add(row);
            }
            else
            {
                // An existing entry must be a List<Dictionary<string, object>>. The as-cast yields
                // null for any other type, and the Count access that follows then throws.
                ret = keywordDictionary[repeatName] as List<Dictionary<string, object>>;
                // A negative seq means append, and seq never pads the list. With 2 rows, seq 1
                // writes into row 1, while seq 5 or -1 both add a new row at index 2.
                if (seq < 0) seq = ret.Count;
                if (seq < ret.Count)
                {
                    row = ret[seq];
                }
                else
                {
                    row = new Dictionary<string, object>();
                    ret.Add(row);
                }
            }

            row[keyword] = value;
            // Storing the list back matters only for a newly created list; for an existing one it
            // reassigns the same reference.
            this.keywordDictionary[repeatName] = ret;
        }

        /// <summary>
        /// Dictionary＜keyword,value＞オブジェクトを任意のkeyword[0,1,2...]に埋めます
        /// </summary>
        /// <param name="repeatName">キー</param>
        /// <param name="seq">場所</param>
        /// <param name="item">値</param>
        public void addRepeatKeywordDictonary(String repeatName, int seq, Dictionary<string, object> item)
        {
            List<Dictionary<string, object>> ret = null;
            // Placement follows the same rules as addRepeatKeyword, but a whole row is stored. An
            // existing row at seq is replaced rather than merged, and a new key starts a one-row
            // list regardless of seq.
            if (!this.keywordDictionary.ContainsKey(repeatName))
            {
                ret = new List<Dictionary<string, object>>();
                ret.Add(item);
            }
            else
            {
                ret = keywordDictionary[repeatName] as List<Dictionary<string, object>>;
                if (seq < 0) seq = ret.Count;
                if (seq < ret.Count)
                {
                    // The caller's dictionary is stored by reference, so later edits to item show
                    // up in the rendered output.
                    ret[seq] = item;
                }
                else
                {
                    ret.Add(item);
                }
            }
            this.keywordDictionary[repeatName] = ret;
        }

        /// <summary>
        /// 解析したテンプレートの構文木を返す
        /// </summary>
        public Document getDocument()
        {
            // Returns null before parse or getText has run.
            return this.doc;
        }

        /// <summary>
        /// 構文木の出力
        /// </summary>
        /// <returns>構文木</returns>
        public String dump()
        {
            // dump must follow parse or getText, because doc is assigned only there and is not
            // parsed lazily here.
            StringWriter sw = new StringWriter();
            sw.WriteLine(this.doc.dump(0));
            return sw.ToString();
        }

    }

    /// <summary>
    /// テンプレートに差し込む字句
    /// </summary>
    public abstract class Element
    {
        /// <summary>
        /// Tag name as split out by TagParser, without the [% prefix and cut at the first colon.
        /// Subclasses built without a TagParser set their own fixed names.
        /// </summary>
        protected string tagName;
        /// <summary>
        /// Pieces after the first colon, split at spaces; this is the same list object the
        /// TagParser built.
        /// </summary>
        protected List<string> attributes;

        public Element()
        {
            tagName = "";
            attributes = new List<string>();
        }
        public Element(TagParser t)
        {
            tagName = t.getTagName();
            attributes = t.getAttributes();
        }

        /// <summary>
        /// 対象文字、対象インデックスが
        /// [%に英字、_、*のいずれかが続くタグの開始であるか調べる
        /// </summary>
        protected bool isTagStart(String s, int pos)
        {
            // Three characters from pos are needed, so a [% closer than three characters to the
            // end is never a tag start and stays plain text.
            if (pos + 2 < s.Length)
            {
                String tag = s.Substring(pos, 3);
                if (tag.StartsWith("[%"))
                {
                    // Accepts [% followed by an ASCII letter or underscore, such as [%name or
                    // [%_x. It rejects [%1, or [% followed by a space, and these are then treated
                    // as text.
                    Regex reg = new Regex(@"\[%[a-zA-Z_]");
                    Match m = reg.Match(tag);
                    if (m.Success)
                    {
                        if (m.Length > 0)return true;
                    }
                    // [%* opens a comment, which the regex alone would reject.
                    if (tag == "[%*")//comment
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        protected bool nextCharIs(String s, int pos, String targetToFind)
        {
            // Returns false instead of letting Substring throw when fewer characters remain than
            // the target's length.
            int endPos = pos + targetToFind.Length;
            if (s.Length < endPos)
            {
                return false;
            }
            else
            {
                string ret = s.Substring(pos, targetToFind.Length);
                if (ret == targetToFind) return true;
                else return false;
            }
        }
        public abstract int parse(String s, int pos);
        public abstract string getText(Dictionary<string, object> dictionary);
        /// <summary>
        /// Writes the indented opening form, for example &lt;Keyword price format="0000"&gt;,
        /// without a newline; subclasses append their own line break or child lines.
        /// </summary>
        public virtual string dump(int depth)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(indent(depth));
            sb.Append("<" + tagName);

            for (int i = 0; i < attributes.Count; i++)
            {
                sb.Append(" " + attributes[i]);
            }
            sb.Append(">");
            return sb.ToString();
        }
        /// <summary>
        /// 深さに応じたインデント(タブ)を返す
        /// </summary>
        /// <param name="depth">テンプレートをprintしている深さ</param>
        public string indent(int depth)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < depth; i++)
            {
                sb.Append("\t");
            }
            return sb.ToString();
        }
        /// <summary>
        /// アトリビュートの値を返す
        /// </summary>
        /// <param name="attributeName">ほしい属性名</param>
        /// <returns>対象アトリビュートが見つからなかった場合は空文字を返します</returns>
        protected string getAttribute(String attributeName)
        {
            // Each attribute is split at '=', and the first one whose left part equals
            // attributeName wins. Its right part loses surrounding double quotes, so delimiter="|"
            // yields |; no match yields an empty string.
            string ret = "";
            for (int i = 0; i < attributes.Count; i++)
            {
                string[] kv = attributes[i].Split('=');
                if (attributeName == kv[0])
                {
                    ret = stripString(kv[1]);
                    break;
                }
            }
            return ret;
        }
        private string stripString(string s)
        {
            // Quotes are removed only when the value both starts and ends with a double quote, so
            // a value like "abc keeps its quote.
            if (s.StartsWith("\"") && s.EndsWith("\""))
            {
                return s.Substring(1, s.Length - 2);
            }

            return s;
        }
    }

    /// <summary>
    /// コメントエレメント (Drop表示)
    /// [%* This is a comment]
    /// </summary>
    public class CommentElement : Element
    {
        public CommentElement() : base() { }
        public CommentElement(TagParser t) : base(t) { }


        #region Element メンバ

        /// <summary>
        /// [%* ～ ]のタグを解析する
        /// </summary>
        /// <param name="s">テンプレート全体</param>
        /// <param name="pos">タグ開始位置</param>
        /// <returns>解析し終えた場所の、次のインデックスを返す</returns>
        public override int parse(string s, int pos)
        {
            // The comment ends at the first ']' after pos, so comment text cannot contain ']'.
            // With no ']' at all, the rest of the template is consumed.
            int closePos = s.IndexOf("]", pos);
            if (closePos < 0) return s.Length;
            closePos++;
            // A line break right after the tag is swallowed, so a comment on its own line leaves
            // no empty line in the output.
            if (nextCharIs(s, closePos, Environment.NewLine)) closePos += Environment.NewLine.Length;
            return closePos;
        }


        /// <summary>
        /// 取得したテキストを文字列で出力する(Drop表示)
        /// </summary>
        /// <param name="dictionary">置換文字Dictionary</param>
        /// <returns>空文字を返す</returns>
        public override string getText(Dictionary<string, object> dictionary)
        {
            return "";
        }

        #endregion


        #region Element メンバ


        public override string dump(int depth)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(base.dump(depth));
            sb.AppendLine();
            return sb.ToString();
        }

        #endregion
    }

    /// <summary>
    /// [%から始まらない文章が続く場合をとうようする
    /// </summary>
    public class TextElement : Element
    {
        /// <summary>
        /// Raw text run captured by parse; it stays null until parse runs, and dump relies on it
        /// being set.
        /// </summary>
        String content;

        public TextElement() : base() { tagName = "Text"; }
        public TextElement(TagParser t) : base(t) { tagName = "Text"; }


        #region Element メンバ

        /// <summary>
        /// [%から始まる文字が見つかるまで、何もしないで単にStringに格納し続ける
        /// </summary>
        /// <param name="s">テンプレート全体</param>
        /// <param name="pos">タグ開始位置</param>
        /// <returns>解析し終えた場所の、次のインデックスを返す</returns>
        public override int parse(string s, int pos)
        {
            // Document hands a position to TextElement only when isTagStart is false, but that
            // position can still hold a literal [% such as [%1.
            int bracketPos = s.IndexOf("[%", pos);
            // Searching again from pos+1 keeps such a literal [% inside the text, so the run is
            // never empty and the caller's loop always advances. For example, in "[%1 a[%x]"
            // starting at 0, the first match is 0 itself and the second is 5, giving content "[%1
            // a".
            if (bracketPos == pos)
                bracketPos = s.IndexOf("[%", pos + 1);
            if (bracketPos >= 0)
            {
                content = s.Substring(pos, bracketPos - pos);
                return bracketPos;
            }
            else
            {
                // With no further [%, the run extends to the end of the template.
                content = s.Substring(pos);
                return s.Length;
            }
        }

        /// <summary>
        /// 取得したテキストを文字列で出力する
        /// </summary>
        /// <param name="dictionary">置換文字Dictionary</param>
        /// <returns>テンプレート文字列</returns>
        public override string getText(Dictionary<string, object> dictionary)
        {
            return content;
        }

        public override string dump(int depth)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(base.dump(depth));
            // Only the first 10 characters are shown, with line breaks written as <br />, so each
            // element stays on one dump line.
            if (content.Length > 10) sb.Append(content.Substring(0, 10).Replace(Environment.NewLine, "<br />") + "...");
            else sb.Append(content.Replace(Environment.NewLine, "<br />"));
            sb.AppendLine();
            return sb.ToString();
        }
        #endregion


    }

    /// <summary>
    /// [%Keyword:***]
    /// </summary>
    public class KeywordElement : Element
    {
        /// <summary>
        /// Dictionary key read by getText; it is set only in parse.
        /// </summary>
        String keyword;
        public KeywordElement() : base() { }
        public KeywordElement(TagParser t) : base(t) { }

        /// <summary>
        /// 変換対象のキーを取得する。[%Keyword:XX]のほか、
        /// Keywordは記載せず、いきなりその文字が来るもの
        /// [%XX]
        /// </summary>
        public override int parse(string s, int pos)
        {
            // [%Keyword:price] takes the key from the first attribute, while the short form
            // [%price] uses the tag name itself.
            if (tagName == "Keyword")
            {
                keyword = attributes[0];
            }
            else
            {
                keyword = tagName;
            }
            // The returned index is just past the first ']' after pos, which is the same bracket
            // TagParser used to end the tag.
            int closePos = s.IndexOf("]", pos);
            if (closePos < 0) return s.Length;
            else return closePos + 1;
        }

        /// <summary>
        /// 取得した変換文字列を返す
        /// </summary>
        /// <param name="dictionary">テンプレートに渡されたパラメータ</param>
        /// <returns>テンプレートの置換文字</returns>
        public override string getText(Dictionary<string, object> dictionary)
        {
            // A missing key and a null value both render as an empty string; any other value
            // renders through its ToString.
            if (dictionary.ContainsKey(keyword))
            {
                object o = dictionary[keyword];
                if (o == null) return "";
                else return o.ToString();
            }
            else return "";
        }
        #region Element メンバ


        public override string dump(int depth)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(base.dump(depth));
            sb.AppendLine();
            return sb.ToString();
        }

        #endregion
    }

    /// <summary>
    /// [%List:***]
    /// </summary>
    public class ListElement : Element
    {
        String keyword;
        public ListElement() : base() { }
        public ListElement(TagParser t) : base(t) { }

        /// <summary>
        /// 変換対象のキーを取得する。
        /// [%List:XX]
        /// </summary>
        public override int parse(string s, int pos)
        {
            // In [%List:items delimiter="|"] the key is items; the delimiter stays in the
            // attribute list and is read later by getText.
            keyword = attributes[0];
            int closePos = s.IndexOf("]", pos);
            if (closePos < 0) return s.Length;
            else return closePos + 1;
        }

        /// <summary>
        /// 取得した変換文字列を返す
        /// </summary>
        /// <param name="dictionary">テンプレートに渡されたパラメータ</param>
        /// <returns>テンプレートの置換文字</returns>
        public override string getText(Dictionary<string, object> dictionary)
        {
            if (dictionary.ContainsKey(keyword))
            {
                object o = dictionary[keyword];
                if (o == null) return "";
                else
                {
                    StringBuilder sb = new StringBuilder();
                    // The value must implement IList, because any other type makes this cast throw
                    // from getText.
                    System.Collections.IList l = (System.Collections.IList)dictionary[keyword];
                    String delim = this.getAttribute("delimiter");
                    // Without a delimiter attribute, items are comma-separated. For example, a
                    // list of 1, 2, 3 renders as 1|2|3 with delimiter="|" and as 1,2,3 with none.
                    if (delim == "") delim = ",";
                    for (int i = 0; i < l.Count; i++)
                    {
                        if (i > 0) sb.Append(delim);
                        sb.Append(l[i].ToString());
                    }
                    return sb.ToString();
                }
            }
            else return "";
        }
        #region Element メンバ


        public override string dump(int depth)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(base.dump(depth));
            sb.AppendLine();
            return sb.ToString();
        }

        #endregion
    }


    /// <summary>
    /// [%Keyword:*** format=**] 又は [%***:**]←Formatあり
    /// </summary>
    public class FormattedKeywordElement : KeywordElement
    {
        /// <summary>
        /// These fields are separate from KeywordElement's own key field, and this class's parse
        /// and getText use only these two.
        /// </summary>
        String keyword;
        String formatString;
        public FormattedKeywordElement() : base() { }
        public FormattedKeywordElement(TagParser t) : base(t) { }

        /// <summary>
        /// 変換対象のキーを取得する。
        /// 書式指定子のあり。
        /// [%Keyword:Key format=&quot;0000&quot;]
        /// </summary>
        public override int parse(string s, int pos)
        {
            // In the long form, [%Keyword:price format="0000"] splits into price and
            // format="0000", giving key price and, after trimming quotes, format 0000. The format
            // is read from the second attribute only and cannot contain a space, since TagParser
            // splits attributes at spaces.
            if (tagName == "Keyword")
            {
                keyword = attributes[0];
                String[] formatParams = attributes[1].Split('=');
                formatString = formatParams[1].Trim('"');
            }
            else
            {
                // In the short form, [%birthDay:yyyy-MM-dd] makes birthDay the key and yyyy-MM-dd
                // the format. TagParser splits only at the first colon, so a format such as HH:mm
                // stays intact.
                keyword = tagName;
                formatString = attributes[0];
            }
            int closePos = s.IndexOf("]", pos);
            if (closePos < 0) return s.Length;
            else return closePos + 1;
        }

        /// <summary>
        /// 取得した変換文字列を返す
        /// </summary>
        /// <param name="dictionary">テンプレートに渡されたパラメータ</param>
        /// <returns>テンプレートの置換文字</returns>
        public override string getText(Dictionary<string, object> dictionary)
        {
            if (!dictionary.ContainsKey(keyword)) return "";
            object o = dictionary[keyword];
            if (o == null) return "";
            // An empty format falls back to plain ToString.
            if (this.formatString == "")
            {
                return o.ToString();
            }
            // The format is wrapped as a composite format item, so 0000 becomes {0:0000} and the
            // integer 42 renders as 0042.
            string format = "{0:" + formatString + "}";
            return String.Format(format, convertTypedValue(o));
        }

        /// <summary>
        /// formatString の型に応じて、適切な型に変換してから戻す。
        /// MM/dd/yyyy 等の時：Date型に変換してから戻す
        /// </summary>
        /// <remarks>
        /// Dictionaryから渡される型とフォーマットがあっていないと変換できずエラーとなるので、
        /// 適切な型に変換してから戻す
        /// </remarks>
        private object convertTypedValue(Object o)
        {

            // Only string values are converted; numbers and dates already stored in the dictionary
            // are formatted as they are.
            if (!(o is String)) return o;

            //2006-11-24
            Regex reg = new Regex(@"(yy|MM|dd|HH|mm|ddd)");
            // Any of yy, MM, dd, HH or mm in the format marks a date, and the string is parsed
            // with DateTime.Parse under the current culture. A string that does not parse throws
            // out of getText.
            Match m = reg.Match(formatString);
            if (m.Length > 0) return System.DateTime.Parse(o.ToString());

            //0000 / # 
            reg = new Regex(@"(0|#)");
            // Otherwise, a 0 or # in the format marks a number and the string goes through
            // Int32.Parse. For example, "42" with format 0000 renders 0042, while a non-integer
            // string such as 1.5 throws.
            m = reg.Match(formatString);
            if (m.Length > 0) return System.Int32.Parse(o.ToString());
            // Formats matching neither pattern keep the string unchanged, and String.Format
            // ignores the format specifier for a string argument.
            return o;
        }


        #region Element メンバ


        public override string dump(int depth)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(base.dump(depth));
            sb.AppendLine();
            return sb.ToString();
        }

        #endregion
    }
    public class FunctionElement : Element
    {
        /// <summary>
        /// Set by evaluate in subclasses and read by getText.
        /// </summary>
        protected Object evaluatedValue;
        public FunctionElement() : base()
        {
        }
        public FunctionElement(TagParser t) : base(t)
        {

        }
        public override string getText(Dictionary<string, object> dictionary)
        {
            // evaluate runs on every getText call, so the value is recomputed each time the
            // template is rendered.
            this.evaluate();
            return evaluatedValue.ToString();
        }

        /// <summary>
        /// データを取得する
        /// </summary>
        public virtual void evaluate()
        {
        }

        /// <summary>
        /// 関数のElementを返す。
        /// システムの日付を返すElementを生成する
        /// </summary>
        public static FunctionElement getElement(TagParser t)
        {
            // Every Function tag produces a SystemDateFunctionElement, whatever its attributes
            // say.
            return new SystemDateFunctionElement(t);
        }

        public override string dump(int depth)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(base.dump(depth));
            sb.AppendLine();
            return sb.ToString();
        }

        public override int parse(string s, int pos)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

    public class SystemDateFunctionElement : FunctionElement
    {

        String formatString;

        public SystemDateFunctionElement() : base() { }
        public SystemDateFunctionElement(TagParser t) : base(t) { }
        public override int parse(string s, int pos)
        {
            // In [%Function:SystemDate yyyy/MM/dd] the attributes are SystemDate and yyyy/MM/dd,
            // so the format is the second one. With only one attribute, formatString stays null
            // and DateTime.ToString uses its default format.
            if (attributes.Count > 1) formatString = attributes[1];
            int closePos = s.IndexOf("]", pos);
            if (closePos < 0) return s.Length;
            else return closePos + 1;
        }
        public override void evaluate()
        {
            // Uses the local clock at render time, not at parse time.
            evaluatedValue = System.DateTime.Now.ToString(formatString);
        }
    }

    /// <summary>
    /// 子の字句を持つElement
    /// </summary>
    public abstract class CompositeElement : Element
    {

        /// <summary>
        /// Child elements in template order; Document, RepeatElement and IfElement replace this
        /// list each time they parse.
        /// </summary>
        internal List<Element> elements;

        /// <summary>
        /// 文章Elementコレクション
        /// </summary>
        public CompositeElement()
            : base()
        {
            elements = new List<Element>();
        }

        public CompositeElement(TagParser t) : base(t)
        {
            elements = new List<Element>();
        }


        #region Element メンバ

        /// <summary>
        /// テンプレートの内容を文字列に変換していく
        /// </summary>
        /// <param name="dictionary">テンプレートに渡される置換候補</param>
        /// <returns>解析したテンプレートの結果</returns>
        public override string getText(Dictionary<string, object> dictionary)
        {

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < elements.Count; i++)
            {
                //elements[i]はテンプレート内に存在する字句を上から一個ずつ
                //取得していく
                //CompositeElement型の場合は中の字句を再帰的に処理する。
                Element e = elements[i];
                // Every child gets the same dictionary; RepeatElement and IfElement override this
                // method to choose rows or branches instead.
                sb.Append(e.getText(dictionary));
            }

            return sb.ToString();
        }

        #endregion

        public override string dump(int depth)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(base.dump(depth));
            for (int i = 0; i < elements.Count; i++)
            {
                Element e = elements[i];
                sb.Append(e.dump(depth + 1));
            }
            // Children are indented one level deeper, and the element closes with a </> line at
            // its own depth.
            sb.AppendLine(indent(depth)+"</>");
            return sb.ToString();
        }
    }



    /// <summary>
    /// ドキュメントElement
    /// </summary>
    public class Document : CompositeElement
    {

        public Document() : base()
        {
            // "/" is the root's tag name in dump output, where it is printed after a DocRoot
            // prefix.
            tagName = "/";
        }

        /// <summary>
        /// 字句解析をし、Element型で細切れにして保持しておく。
        /// 保存しておいたものに文字を差し込むだけ
        /// </summary>
        public override int parse(String s,int pos)
        {
            // Resetting the list lets the same Document be parsed again without keeping old
            // children.
            elements = new List<Element>();

            int i = pos;
            while (i < s.Length)
            {
                // Anything that is not a tag start, including a literal [% followed by a digit or
                // a space, becomes one TextElement covering the run up to the next [%.
                if (!isTagStart(s, i))//[%で始まらない場合
                {
                    TextElement te = new TextElement();
                    i = te.parse(s, i);
                    elements.Add(te);
                }
                else
                {
                    // TagParser reads the whole tag up to the next ']'. That bracket must exist,
                    // because TagParser's Substring calls throw when it is missing.
                    TagParser tp = new TagParser();
                    tp.parse(s, i);
                    Element te = tp.newElement();
                    if (te == null)
                    {
                        i = s.IndexOf("]", i);
                        if (i < 0) i = s.Length;
                        else i = i + 1;
                        break;
                    }
                    // The element parses its own tag, plus the whole body for Repeat and If, and
                    // returns the index after it, which moves i forward. An [%EndIf], [%Else] or
                    // [%EndRepeat] met at this level gets no special handling: it becomes a
                    // KeywordElement that renders empty unless the dictionary has that key.
                    i = te.parse(s, i);
                    elements.Add(te);
                }
            }
            return i;
        }
        /// <summary>
        /// ドキュメントの中身を文字列で出力する
        /// デバッグ用
        /// </summary>
        /// <param name="depth">tabの量。基本は０</param>
        /// <returns>構文解析の結果</returns>
        public override string dump(int depth)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DocRoot ");
            sb.Append(base.dump(depth));
            return sb.ToString();
        }
    }


    /// <summary>
    /// [%Repeat:***] ～ [%EndRepeat]で挟まれた部分
    /// 行の数だけ繰り返し出力する
    /// </summary>
    public class RepeatElement : CompositeElement
    {
        /// <summary>
        /// Key of the row list in the dictionary, taken from the first attribute, as in
        /// [%Repeat:items].
        /// </summary>
        string repeatName;
        public RepeatElement() : base() { }
        public RepeatElement(TagParser t) : base(t) { }

        /// <summary>
        /// リピート部分の開始から終了記号までを読み取ってelementsに格納する
        /// </summary>
        public override int parse(string s, int pos)
        {
            repeatName = attributes[0];
            int closePos = s.IndexOf("]", pos);
            if (closePos < 0) return s.Length;
            // Unlike If, the line break after [%Repeat:...] is kept, so it is output once per row.
            closePos++;
            elements = new List<Element>();
            int i = closePos;
            while (i < s.Length)
            {
                if (!isTagStart(s, i))
                {
                    TextElement te = new TextElement();
                    i = te.parse(s, i);
                    elements.Add(te);
                }
                else
                {
                    TagParser tp = new TagParser();
                    tp.parse(s, i);
                    // The first EndRepeat reached at this level closes the block. A nested Repeat
                    // consumes its own EndRepeat inside te.parse, so nested blocks pair up
                    // correctly; without any EndRepeat, the body runs to the end of the template.
                    if (tp.getTagName() == "EndRepeat")
                    {
                        i = s.IndexOf("]", i);
                        if (i < 0) i = s.Length;
                        else i = i + 1;
                        break;
                    }
                    Element te = tp.newElement();
                    if (te == null)
                    {
                        i = s.IndexOf("]", i);
                        if (i < 0) i = s.Length;
                        else i = i + 1;
                        break;
                    }
                    i = te.parse(s, i);
                    elements.Add(te);
                }
            }
            return i;
        }

        /// <summary>
        /// テンプレートの内容を文字列に変換していく
        /// </summary>
        /// <param name="dictionary">テンプレートに渡される置換候補</param>
        /// <returns>解析したテンプレートの結果</returns>
        public override string getText(Dictionary<string, object> dictionary)
        {
            if (!dictionary.ContainsKey(repeatName)) return "";
            StringBuilder sb = new StringBuilder();

            // Rows must be List<Dictionary<String, object>>; any other type, a missing key or an
            // empty list renders nothing.
            List<Dictionary<String, object>> list = dictionary[repeatName] as List<Dictionary<String, object>>;

            if (list == null) return "";
            if (list.Count==0) return "";

            for (int i = 0; i < list.Count; i++)
            {
                Dictionary<String, object> dictItem = list[i];
                for (int j = 0; j < elements.Count; j++)
                {
                    // Each row's dictionary replaces the outer one, so the body sees only that
                    // row's keys. For example, rows {name=A} and {name=B} with the body "[%name],"
                    // render A,B,.
                    sb.Append(elements[j].getText(dictItem));
                }
            }
            return sb.ToString();
        }
    }


    /// <summary>
    /// If文Element
    /// </summary>
    public class IfElement : CompositeElement
    {
        /// <summary>
        /// Parsed condition, reused on every getText call and temporarily modified during each one.
        /// </summary>
        Condition cond;
        public IfElement() : base() { }
        public IfElement(TagParser t) : base(t) { }

        /// <summary>
        /// [%If:変数 演算子 値] ～ [%Else] ～ [%EndIf]といったタグを字句解析する
        /// <br/>
        /// If以下、Else以下をそれぞれブロックとしてelementsに格納する
        /// </summary>
        public override int parse(string s, int pos)
        {

            // [%If:count > 5] splits at spaces into count, > and 5. The operator must therefore be
            // surrounded by single spaces, and the operand itself cannot contain a space.
            cond = new Condition();
            cond.VariableName = attributes[0];
            cond.cOperator = attributes[1];
            cond.Operand = attributes[2];

            int closePos = s.IndexOf("]", pos);
            if (closePos < 0) return s.Length;
            closePos++;
            // The line break after the If tag is swallowed, so a tag on its own line leaves no
            // blank line.
            if (nextCharIs(s, closePos, Environment.NewLine)) closePos += Environment.NewLine.Length;
            elements = new List<Element>();
            // ibe collects the current branch. Each [%Else] closes it and starts a new one, and
            // [%EndIf] closes the last, so elements holds the then-branch first and the
            // else-branch last.
            IfBlockElement ibe = new IfBlockElement();
            int i = closePos;
            while (i < s.Length)
            {
                if (!isTagStart(s, i))
                {
                    TextElement te = new TextElement();
                    i = te.parse(s, i);
                    ibe.elements.Add(te);
                }
                else
                {
                    TagParser tp = new TagParser();
                    tp.parse(s, i);
                    // A nested If consumes its own EndIf inside te.parse, so the first EndIf seen
                    // here belongs to this If.
                    if (tp.getTagName() == "EndIf")
                    {
                        i = s.IndexOf("]", i);
                        if (i < 0) i = s.Length;
                        else i = i + 1;
                        if (nextCharIs(s, i, Environment.NewLine)) i += Environment.NewLine.Length;
                        elements.Add(ibe); 
                        break;
                    }
                    else if (tp.getTagName() == "Else")
                    {
                        i = s.IndexOf("]", i);
                        if (i < 0) i = s.Length;
                        else i = i + 1;
                        if (nextCharIs(s, i, Environment.NewLine)) i += Environment.NewLine.Length;

                        elements.Add(ibe);
                        ibe = new IfBlockElement();
                    }
                    else
                    {
                        Element te = tp.newElement();
                        if (te == null)
                        {
                            i = s.IndexOf("]", i);
                            if (i < 0) i = s.Length;
                            else i = i + 1;
                            break;
                        }
                        i = te.parse(s, i);
                        ibe.elements.Add(te);
                    }
                }
            }
            return i;
        }

        /// <summary>
        /// テンプレートの内容を文字列に変換していく
        /// </summary>
        /// <param name="dictionary">テンプレートに渡される置換候補</param>
        /// <returns>解析したテンプレートの結果</returns>
        public override string getText(Dictionary<string, object> dictionary)
        {
            // Value is cleared first because the same Condition is evaluated on every call, for
            // example once per Repeat row, and a value from an earlier row must not remain.
            cond.Value = null;
            if (dictionary.ContainsKey(cond.VariableName))
            {
                cond.Value = dictionary[cond.VariableName];
            }
            object operand = cond.Operand;
            // If the operand text is itself a dictionary key, its value is compared instead. For
            // example, with limit=5 in the dictionary, [%If:count > limit] compares count to 5.
            if (dictionary.ContainsKey(operand.ToString()))
            {
                cond.Operand = dictionary[operand.ToString()];
            }
            bool result = cond.evaluate();
            // Restoring the literal operand text keeps the key lookup working on the next call.
            cond.Operand = operand;
            if (result)
            {
                // A true condition selects the first branch.
                if (elements.Count > 0)
                    return elements[0].getText(dictionary);
            }
            else
            {
                // A false condition selects the last branch only when there are at least two, that
                // is, when an Else was present; an If without Else renders nothing.
                if (elements.Count > 1)
                {
                    return elements[elements.Count - 1].getText(dictionary);
                }
            }
            return "";
        }
    }


    /// <summary>
    /// If文のブロックをElementリストで持つ
    /// </summary>
    public class IfBlockElement : CompositeElement
    {
        public IfBlockElement()
            : base()
        {
            tagName = "IfBlock";
            elements = new List<Element>();
        }

        public IfBlockElement(TagParser t)
            : base(t)
        {
            tagName = "IfBlock";
            elements = new List<Element>();
        }

        #region Element メンバ


        public override int parse(string s, int pos)
        {
            throw new Exception("The method or operation is not implemented.");
        }


        #endregion
    }


    /// <summary>
    /// if文の式
    /// </summary>
    public class Condition
    {
        public string VariableName;
        /// <summary>
        /// Holds the literal text from the tag, or for the length of one evaluation, the dictionary
        /// value IfElement substituted.
        /// </summary>
        public Object Operand;
        public string cOperator;
        /// <summary>
        /// Dictionary value of VariableName, or null when the key is absent.
        /// </summary>
        public Object Value;
        public bool evaluate()
        {
            try
            {
                Type t = (Value == null) ? null : Value.GetType();

                object operand_const = null;

                if (Operand != null)
                {
                    // The literal text null stands for a null operand.
                    if (Operand.ToString() == "null")
                    {
                        operand_const = null;
                    }
                    else if (t == null)
                    {
                        // With no Value there is no type to convert to, so the operand stays as
                        // given.
                        operand_const = Operand;
                    }
                    else
                    {
                        // The operand is converted to Value's type, so with an int Value of 3,
                        // operand text "5" becomes the int 5. A failing conversion, such as "abc"
                        // to int, is caught below and yields false.
                        operand_const = Convert.ChangeType(Operand, t);
                    }
                }
                else
                {
                    operand_const = null;
                }
                if (operand_const is String)
                {
                    // Surrounding double quotes are dropped, so [%If:name == "A"] compares against
                    // A.
                    operand_const = stripString(operand_const.ToString());
                }
                // When both sides are null, only == is true.
                if (Value == null && operand_const == null)
                {
                    if (cOperator == "==") return true;
                    return false;
                }
                // When Value is present and the operand is null, every operator except == is true,
                // including < and >.
                if (Value != null && operand_const == null)
                {
                    if (cOperator != "==") return true;
                    return false;
                }
                // When Value is null and the operand is present, only != is true.
                if (Value == null)
                {
                    if (cOperator == "!=") return true;
                    return false;
                }

                // Only ==, <, > and != are recognised, and other operators such as <= fall through
                // to false. A Value that is not IComparable also ends as false, because its cast
                // throws and is caught.
                if (operand_const is System.IComparable)
                {
                    IComparable left_side = (IComparable)Value;
                    IComparable right_side = (IComparable)operand_const;

                    if (cOperator == "==")
                    {
                        // == uses Equals, while the other operators use CompareTo against the
                        // converted operand.
                        return left_side.Equals(right_side);
                    }
                    if (cOperator == "<")
                    {
                        // String values compare with culture-sensitive CompareTo, so when Value is
                        // the string "10", the condition < 9 is true.
                        return left_side.CompareTo(operand_const) < 0;
                    }
                    if (cOperator == ">")
                    {
                        return left_side.CompareTo(operand_const) > 0;
                    }
                    if (cOperator == "!=")
                    {
                        return !(left_side.CompareTo(operand_const) == 0);                        
                    }
                }

                return false;
            }
            catch (Exception)
            {
                // Any exception during conversion or comparison makes the condition false instead
                // of failing the render.
                return false;
            }
        }

        private string stripString(string s)
        {
            if (s.StartsWith("\"") && s.EndsWith("\""))
            {
                return s.Substring(1, s.Length - 2);
            }
            else
                return s;
        }

        public override string ToString()
        {
            // Renders as, for example, count > 5, for use in debugging output.
            return this.VariableName + " " + this.cOperator + " " + this.Operand;
        }
    }



    /// <summary>
    /// タグをタグ名と属性に分解する
    /// [%Repeat:repeatkey]
    /// [%If:variable == value]
    /// のようなものを分別する際に使う
    /// 先頭一個がタグ名で、その後の文字列は変数名や、演算子
    /// </summary>
    public class TagParser
    {

        private string tagName;
        private List<string> attributes;
        private bool isEndTag;

        public TagParser()
        {
            tagName = "";
            attributes = new List<string>();
        }
        /// <summary>
        /// [%Tag:属性  数値 演算子で始まる文章を解析する
        /// </summary>
        public void parse(string s, int pos)
        {

            this.attributes = new List<string>();

            // The tag ends at the first ']' after pos, so a ']' inside an attribute value ends the
            // tag early.
            int rbpos = s.IndexOf("]", pos);
            String tagAreaIn = s.Substring(pos, rbpos - pos + 1);//[%から]までを取得
            // Drops the leading [% and the trailing ], so [%If:x == 1] leaves If:x == 1.
            String tagAreaWithoutBracket = tagAreaIn.Substring(2, tagAreaIn.Length - 3);//[%と]を除いたもの

            // Only the first colon separates the name from the attributes, and a tag without a
            // colon has a name and no attributes.
            int colonPos = tagAreaWithoutBracket.IndexOf(':');//入れ子状になっているかもしれないので、最初のコロンを探す
            if (colonPos < 0) colonPos = tagAreaWithoutBracket.Length;
            tagName = tagAreaWithoutBracket.Substring(0, colonPos); //タグ名を取得
            if (colonPos < tagAreaWithoutBracket.Length)//属性があるかを調べる。
            {
                String attributeTag = tagAreaWithoutBracket.Substring(colonPos + 1);
                // Attributes are split at single spaces, so [%Keyword:price format="0000"] gives
                // price and format="0000"; two spaces in a row produce an empty attribute.
                String[] attributes = attributeTag.Split(' ');
                for (int i = 0; i < attributes.Length; i++)
                {
                    this.attributes.Add(attributes[i]);
                }
            }
            if (tagName.StartsWith("End"))
                this.isEndTag = true;
        }

        public String getTagName()
        {
            return this.tagName;
        }

        public List<string> getAttributes()
        {
            return this.attributes;
        }

        public bool isEnd()
        {
            return this.isEndTag;
        }
        private bool hasAttribute(string attrName)
        {
            bool ret=false;
            for (int i = 0; i < this.attributes.Count; i++)
            {
                // Matches name= at the start of any attribute, so format="0000" counts as the
                // format attribute.
                if (this.attributes[i].StartsWith(attrName + "="))
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }
        /// <summary>
        /// [%で始まって]で終わるタグから、
        /// それぞれに対応したelementを返す
        /// </summary>
        public Element newElement()
        {
            // Exact names are checked first. After them, a name starting with * is a comment, any
            // other name with attributes is a formatted keyword such as [%birthDay:yyyy-MM-dd],
            // and a bare name such as [%price] is a plain keyword.
            if (tagName == "Repeat")
                return new RepeatElement(this);
            else if (tagName == "If")
                return new IfElement(this);
            else if (tagName == "Function")
                return FunctionElement.getElement(this);
            else if (tagName == "Keyword")
            {
                // Keyword becomes a formatted keyword only when some attribute starts with
                // format=; FormattedKeywordElement then reads the format from the second
                // attribute.
                if (hasAttribute("format"))
                    return new FormattedKeywordElement(this);
                else
                    return new KeywordElement(this);
            }
            else if (tagName == "List")
                return new ListElement(this);
            else if (tagName == "")
                return new TextElement();
            else if (tagName.StartsWith("*"))
                return new CommentElement(this);
            else if (this.attributes.Count > 0)
                return new FormattedKeywordElement(this);
            else
                return new KeywordElement(this);
        }
    }

    /// <summary>
    /// [%Include:FileURL]
    /// </summary>
    public class IncludeElement : Element
    {
        String fileName;
        Document doc;
        public IncludeElement(TagParser tag) : base(tag){}
        public override int parse(string s, int pos)
        {
            // [%Include:path] takes the file path from the first attribute, and File.ReadAllText
            // resolves a relative path against the process's current directory.
            fileName = this.attributes[0];
            int i = s.IndexOf("]", pos);
            if (i < 0) return s.Length;

            // The included file is read and parsed once, during parse, into its own Document.
            // Later changes to the file are not picked up, and read errors propagate out of parse.
            doc = new Document();
            doc.parse(this.getIncludeText(), 0);

            i = i + 1;
            // A line break after the Include tag is swallowed, as for If and comments.
            if (this.nextCharIs(s, i, Environment.NewLine)) i += Environment.NewLine.Length;
            return i;
        }

        public override string getText(Dictionary<string, object> dict)
        {
            // The included tree renders with the same dictionary as the surrounding template.
            return this.doc.getText(dict);
        }

        private String getIncludeText()
        {
            return System.IO.File.ReadAllText(fileName);
        }
    }
}
