/*
 * Splits text read one character at a time from a TextReader into tokens, keeping one lookahead
 * character in c between calls. Before each token, characters in the ignore set are skipped. The
 * token then runs up to the next delimiter, which is consumed and not returned. By default both
 * sets hold the same four whitespace characters, so runs of whitespace collapse. When separate
 * delimiters and ignores are given, consecutive delimiters can produce empty tokens. HasMoreTokens
 * should be called before each NextToken.
 */
using System;
using System.Text;
using System.IO;

namespace OBVITIX.Util
{
    /// <summary>
    /// 文字列を分割して一つづつ獲得するために使用します。
    /// </summary>
    public class StringTokenizer
    {
        /// <summary>
        /// The value TextReader.Read returns at the end of input.
        /// </summary>
        private const int EOF = -1;

        private TextReader reader;
        private int[] ignore = new int[] { ' ', '\t', '\r', '\n' };
        private int[] delimiters = new int[] { ' ', '\t', '\r', '\n' };
        /// <summary>
        /// Starts at 0, so the EOF test at the top of NextToken passes on the first call.
        /// </summary>
        private int c;
        private string token;
        /// <summary>
        /// The first read is deferred until the first HasMoreTokens or NextToken call, so no
        /// constructor reads from the reader.
        /// </summary>
        private bool started;

        /// <summary>
        /// クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="reader">対象となるStreamReader型のリーダを指定します。</param>
        public StringTokenizer(TextReader reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="s">分割の対象となる文字列を指定します。</param>
        public StringTokenizer(string s)
        {
            this.reader = new StringReader(s);
        }

        /// <summary>
        /// クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="s">分割の対象となる文字列を指定します。</param>
        /// <param name="delimiters">文字列を分割する文字の配列を指定します。</param>
        public StringTokenizer(string s, int[] delimiters)
        {
            this.reader = new StringReader(s);
            this.delimiters = delimiters;
            // Copying the delimiters into the ignore set means delimiters before a token are
            // skipped, so "a,,b" with {','} yields "a" and "b".
            this.ignore = (int[])this.delimiters.Clone();
        }

        /// <summary>
        /// クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="s">分割の対象となる文字列を指定します。</param>
        /// <param name="delimiters">文字列を分割する文字の配列を指定します。</param>
        /// <param name="ignores">無視する文字の配列を指定します。</param>
        public StringTokenizer(string s, int[] delimiters, int[] ignores)
        {
            this.reader = new StringReader(s);
            this.delimiters = delimiters;
            // With ignores {' '} and delimiters {','}, "a,,b" yields "a", "" and "b", and " x"
            // yields "x". Ignore characters inside a token stay in the token.
            this.ignore = ignores;
        }

        /// <summary>
        /// 現在位置から次のトークンがあるかどうかを判断する。
        /// </summary>
        /// <returns>trueの場合はトークンがある</returns>
        public bool HasMoreTokens()
        {
            // look past the characters to ignore, so that trailing ones give no empty token
            if (!started)
            {
                started = true;
                c = reader.Read();
            }
            SkipIgnoreChars();
            return (c != EOF);
        }

        /// <summary>
        /// トークンを返す
        /// </summary>
        /// <returns>トークンの文字列表現</returns>
        public string NextToken()
        {
            if (c == EOF)
            {
                // Once the input is used up, every further call returns null.
                token = null;
                return token;
            }

            if (!started)
            {
                started = true;
                c = reader.Read();
            }

            // If only ignore characters remain, the loop below meets EOF at once and an empty
            // string is returned; checking HasMoreTokens first avoids this.
            SkipIgnoreChars();

            StringBuilder buffer = new StringBuilder();

            while (c != EOF)
            {
                if (IsDelimiter())
                {
                    // The delimiter is consumed so that the next call starts just after it.
                    c = reader.Read();
                    break;
                }

                buffer.Append(new String((char)c, 1));
                c = reader.Read();
            }

            token = buffer.ToString();

            return token;
        }

        private void SkipIgnoreChars()
        {
            while (c != EOF)
            {
                if (!IsIgnoreChar())
                    break;

                c = reader.Read();
            }
        }

        private bool IsIgnoreChar()
        {
            bool ignoreChar = false;

            foreach (int ignore in this.ignore)
            {
                if (ignore == c)
                {
                    ignoreChar = true;
                    break;
                }
            }

            return ignoreChar;
        }

        private bool IsDelimiter()
        {
            bool delimiter = false;

            foreach (int del in this.delimiters)
            {
                if (del == c)
                {
                    delimiter = true;
                    break;
                }
            }

            return delimiter;
        }
    }
}
