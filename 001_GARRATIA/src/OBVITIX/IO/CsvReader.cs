/*
 * Reads delimited text one row at a time. Each Next call reads a line, splits it with CsvTokenizer
 * on the delimiter and unescapes backslash sequences in each value. When
 * FirstLineAsColumnDefinition is true, the first Next call also reads the first line as a header
 * that maps each column name to its zero-based position, so values can be fetched by name or by
 * index. GetValue reads the row parsed by the last successful Next, so Next must have returned
 * true first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using log4net;
using OBVITIX.Util;

namespace OBVITIX.IO
{
    /// <summary>
    /// CSV読込クラス
    /// </summary>
    public class CsvReader
    {
        private TextReader reader;
        /// <summary>
        /// Maps header names to column indexes; e.g. the header "id,name" gives id at 0 and name at
        /// 1.
        /// </summary>
        private Dictionary<String, int> columnDefinition;
        private bool firstLineAsColumnDefinition;
        private String firstLine;
        private List<String> values;
        /// <summary>
        /// Starts as "" rather than null, because null marks end of input and makes Next return
        /// false at once.
        /// </summary>
        private String lineBuffer;
        /// <summary>
        /// Holds a character code, not a char; the three-argument constructor takes e.g. (int)'\t'
        /// for tab-separated input.
        /// </summary>
        private int columnDelimiter = (int)',';


        /// <summary>
        /// カラム名
        /// </summary>
        public Dictionary<String, int> ColumnDefinition
        {
            get { return columnDefinition; }
        }

        /// <summary>
        /// 1行目はカラム定義
        /// </summary>
        public bool FirstLineAsColumnDefinition
        {
            // Set this before the first Next; turning it on later makes the next Next call take a
            // data line as the header.
            set { firstLineAsColumnDefinition = value; }
            get { return firstLineAsColumnDefinition; }
        }

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="reader">テキストリーダー</param>
        public CsvReader(TextReader reader)
        {
            this.reader = reader;
            firstLineAsColumnDefinition = true;
            firstLine = "";
            lineBuffer = "";
            columnDefinition = new Dictionary<String, int>();
        }

        /// <summary>
        /// コンストラクタ
        /// デリミタは','
        /// </summary>
        /// <param name="s">内容</param>
        public CsvReader(String s)
        {
            this.reader = new StringReader(s);
            firstLineAsColumnDefinition = true;
            firstLine = "";
            lineBuffer = "";
            columnDefinition = new Dictionary<string, int>();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="s">内容</param>
        /// <param name="columnDelimiter">デリミタ</param>
        public CsvReader(String s, int columnDelimiter)
        {
            this.reader = new StringReader(s);
            firstLineAsColumnDefinition = true;
            firstLine = "";
            lineBuffer = "";
            this.columnDelimiter = columnDelimiter;
            columnDefinition = new Dictionary<string, int>();
        }
        #endregion

        #region メソッド

        /// <summary>
        /// 1行読む
        /// </summary>
        /// <returns>データ有無</returns>
        public bool Next()
        {
            if (lineBuffer == null)
            {
                return false;
            }
            if (firstLineAsColumnDefinition)
            {
                if (firstLine == "")
                {
                    // Runs once, before the first data line, because firstLine is no longer ""
                    // after it.
                    firstLine = reader.ReadLine();
                    ParseHeader();
                }
            }
            // Once ReadLine returns null, lineBuffer stays null, so later calls return false
            // without reading again.
            lineBuffer = reader.ReadLine();
            if (lineBuffer == null)
            {
                return false;
            }
            ParseLine();

            return true;
        }

        private void ParseHeader()
        {
            CsvTokenizer tokenizer = new CsvTokenizer(firstLine, columnDelimiter);
            int i = 0;
            while (tokenizer.HasMoreTokens())
            {
                // Dictionary.Add throws ArgumentException on a repeated name, so a header that
                // names one column twice fails here.
                columnDefinition.Add(tokenizer.NextToken(), i++);
            }
        }

        private void ParseLine()
        {
            // Each line gets a new list, so a short row never keeps values from the row before.
            values = new List<String>();
            CsvTokenizer tokenizer = new CsvTokenizer(lineBuffer, columnDelimiter);
            while (tokenizer.HasMoreTokens())
            {
                values.Add(Unescape(tokenizer.NextToken()));
            }
        }

        /// <summary>
        /// 値を取得する
        /// </summary>
        /// <param name="index">カラム位置</param>
        /// <returns>値</returns>
        public String GetValue(int index)
        {
            if (index < 0)
            {
                return null;
            }
            if (index >= values.Count)
            {
                return null;
            }
            return values[index];
        }

        /// <summary>
        /// 値を取得する
        /// </summary>
        /// <param name="name">カラム名</param>
        /// <returns>値</returns>
        public String GetValue(String name)
        {
            int index = -1;
            // An unknown name leaves index at -1 and returns null, as does a row too short to have
            // that column; e.g. header "id,name" and row "7" give null for "name".
            if (columnDefinition.ContainsKey(name))
            {
                index = columnDefinition[name];
            }
            if (index < 0)
            {
                return null;
            }
            if (index >= values.Count)
            {
                return null;
            }
            return values[index];
        }

        /// <summary>
        /// unescape文字列
        /// </summary>
        /// <param name="s">文字列</param>
        /// <returns>結果</returns>
        private String Unescape(String s)
        {
            // an escaped backslash is split off first, so that "\\t" stays a backslash and a t
            if (s.IndexOf("\\\\") >= 0) return String.Join("\\", Array.ConvertAll(s.Split(new String[] { "\\\\" }, StringSplitOptions.None), Unescape));
            StringBuilder stringBuffer = new StringBuilder(s);
            // e.g. a value written as a, backslash, t, b becomes a, a tab character and b.
            stringBuffer.Replace("\\t", "\t");
            stringBuffer.Replace("\\v", "\v");
            stringBuffer.Replace("\\r", "\r");
            stringBuffer.Replace("\\n", "\n");
            stringBuffer.Replace("\\b", "\b");
            stringBuffer.Replace("\\\\", "\\");
            return stringBuffer.ToString();
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        public void Close()
        {
            // Closes the underlying reader, including one passed to the first constructor.
            reader.Close();
        }

        #endregion    

    }
}
