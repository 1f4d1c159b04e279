/*
 * Parses and normalises lists of e-mail addresses with optional display names. SplitList cuts a
 * list on commas and semicolons. SplitNameAddress breaks one entry into words and quoted or
 * bracketed parts and returns a two-element array of display name and address;
 * NormalizeMailAddressSpec cleans the address part, and FormatNameAddress rebuilds the entry.
 * NormalizeMailAddressList and SplitMailAddressList run every entry through this chain and drop
 * entries that come out empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using OBVITIX.Util;

namespace OBVITIX.Util
{
    /// <summary>
    /// メールアドレス関連ユーティリティ
    /// </summary>
    public class MailAddressUtil
    {
        /// <summary>
        /// メールアドレスリスト文字列を整形して返す
        /// </summary>
        /// <param name="s">メールアドレスリスト文字列</param>
        /// <returns>整形したメールアドレスリスト文字列</returns>
        public static string NormalizeMailAddressList(string s)
        {
            string[] list = SplitMailAddressList(s);

            StringBuilder buf = new StringBuilder();
            for (int i = 0; i < list.Length; i++)
            {
                // Empty entries are skipped so no doubled commas appear; the result is joined with
                // bare commas and no spaces.
                if (list[i] == "")
                    continue;

                if (buf.Length > 0)
                    buf.Append(",");

                buf.Append(NormalizeMailAddress(list[i]));
            }

            return buf.ToString();
        }

        /// <summary>
        /// メールアドレスを整形して返す
        /// </summary>
        /// <param name="s">メールアドレス</param>
        /// <returns>整形したメールアドレス</returns>
        public static string NormalizeMailAddress(string s)
        {
            // An entry with no usable token gives an empty name and address, which
            // FormatNameAddress turns into an empty string.
            string[] info = SplitNameAddress(s);

            return FormatNameAddress(info);
        }

        /// <summary>
        /// メールアドレスSpec部を整形して返す
        /// </summary>
        /// <param name="s">メールアドレス文字列</param>
        /// <returns>整形したメールアドレス文字列</returns>
        public static string NormalizeMailAddressSpec(string s)
        {
            return StringUtil.DeleteAllWhiteSpace(StringUtil.DeleteNewLine(StringUtil.ToNarrow(s)))
                    .Replace("､", ",")
                    .Replace(',', '.')
                    .Replace("<", "")
                    .Replace(">", "")
                    .ToLower();
        }

        /// <summary>
        /// 表示名とメールアドレスから、整形したメールアドレス文字列を返す
        /// </summary>
        /// <param name="nameAddress">表示名とメールアドレス</param>
        /// <returns>メールアドレス</returns>
        public static string FormatNameAddress(string[] nameAddress)
        {
            string ret = "";
            if (nameAddress[0] == "")
            {
                ret = nameAddress[1];
            }
            else
            {
                ret = "\"" + nameAddress[0] + "\" <" + nameAddress[1] + ">";
            }
            return ret;
        }

        /// <summary>
        /// メールアドレスリスト文字列を整形して、配列で返す
        /// </summary>
        /// <param name="s">メールアドレスリスト文字列</param>
        /// <returns>整形したメールアドレス文字列</returns>
        public static string[] SplitMailAddressList(string s)
        {
            string[] list = SplitList(s);
            List<string> ret = new List<string>();

            for (int i = 0; i < list.Length; i++)
            {
                string address = NormalizeMailAddress(list[i]);
                // An entry is dropped only when both its name and its address came out empty; each
                // kept item is already in formatted form.
                if (address != "")
                {
                    ret.Add(address);
                }
            }

            return ret.ToArray();
        }

        /// <summary>
        /// メールアドレスリスト文字列を分割し、配列で返す
        /// </summary>
        /// <param name="s">メールアドレスリスト文字列</param>
        /// <returns>メールアドレス文字列の配列</returns>
        public static string[] SplitList(string s)
        {
            StringBuilder buf = new StringBuilder(s);
            buf.Replace(";", ",");
            return StringUtil.Split(buf.ToString(), ",");
        }

        /// <summary>
        /// 表示名とメールアドレスを分割し、配列で返す
        /// </summary>
        /// <param name="s">表示名とメールアドレスが含まれる文字列</param>
        /// <returns>表示名とメールアドレスの配列</returns>
        public static string[] SplitNameAddress(string s)
        {
            StringReader r = new StringReader(s);
            StringWriter w = new StringWriter();

            // inStr marks being inside a quoted or bracketed part. count is the number of
            // characters written to the current token, including added backslashes.
            bool inStr = false;
            int count = 0;
            List<string> ret = new List<string>();

            while (r.Peek() != -1)
            {
                int b = r.Read();
                int next = r.Peek();
                // quotes and angle brackets
                if (b == '\"' || b == '\'' || b == '<' || b == '>')
                {
                    // An opening quote or bracket is recognised only at the start of a token and
                    // is not written. A quote in the middle of a word is kept as an ordinary
                    // character.
                    if (inStr == false && count == 0)
                    {
                        inStr = true;
                        continue;
                    }
                    else if (inStr == true && (next == -1 || next == ' ' || next == '　' || next == '<' || next == '>'))
                    {
                        w.Close();
                        ret.Add(w.ToString());
                        w = new StringWriter();
                        count = 0;
                        inStr = false;
                        continue;
                    }
                    else if (b == '\"')
                    {
                        // A double quote kept inside a token is preceded by a backslash, so it
                        // does not end the quotes FormatNameAddress puts around the name.
                        w.Write('\\');
                        count++;
                    }

                    w.Write((char)b);
                    count++;
                }
                else
                {
                    // Outside quotes, spaces and ideographic spaces separate tokens. Leading or
                    // repeated spaces are skipped because count is zero.
                    if ((b == ' ' || b == '　') && !inStr)
                    {
                        if (count == 0)
                        {
                            continue;
                        }
                        else
                        {
                            w.Close();
                            ret.Add(w.ToString());
                            w = new StringWriter();
                            count = 0;
                            inStr = false;
                            continue;
                        }
                    }
                    else if (b == '\\')
                    {
                        // A trailing backslash is doubled. Any other backslash is copied together
                        // with the character after it, so an escaped quote inside a quoted name
                        // stays a literal quote instead of closing it.
                        if (next == -1)
                        {
                            w.Write('\\');
                            w.Write('\\');
                            count++;
                            count++;
                            continue;
                        }
                        else
                        {
                            w.Write('\\');
                            b = r.Read();
                            w.Write((char)b);
                            count++;
                            count++;
                            continue;
                        }
                    }

                    w.Write((char)b);
                    count++;
                }
            }
            r.Close();
            w.Close();

            // The last token has no terminator after it, so it is added here if non-empty.
            if (count > 0)
            {
                ret.Add(w.ToString());
                w = new StringWriter();
            }

            string[] nameOrAddress = new string[2] { "", "" };
            // With no tokens, both elements stay empty.
            if (ret.Count == 0)
            {
                //エラー
            }
            else if (ret.Count == 1)
            {
                // A single token is taken as the address, with no display name.
                nameOrAddress[1] = NormalizeMailAddressSpec(ret[0]);
            }
            else if (ret.Count > 1)
            {
                // the address is the last part; the words before it make the name
                nameOrAddress[0] = StringUtil.Trim(string.Join(" ", ret.GetRange(0, ret.Count - 1).ToArray()));
                nameOrAddress[1] = NormalizeMailAddressSpec(ret[ret.Count - 1]);
            }
            return nameOrAddress;
        }
    }
}
