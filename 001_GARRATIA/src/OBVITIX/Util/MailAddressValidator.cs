/*
 * Checks e-mail addresses and lists of them and collects error messages. ValidateMailAddressSpec
 * does the actual checks and appends one message per failure to ErrorMessage. ValidateMailAddress
 * first strips any display name with MailAddressUtil.SplitNameAddress, and the list methods check
 * every entry and rewrite each new message to show the entry's position and text. Messages
 * accumulate across calls until Reset clears them, and ErrorMessagePrefix is placed in front of
 * the position.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using OBVITIX.Util;

namespace OBVITIX.Util
{
    /// <summary>
    /// メールアドレス妥当性チェックユーティリティ
    /// </summary>
    public class MailAddressValidator
    {
        /// <summary>
        /// エラーメッセージの接頭文字列
        /// </summary>
        public string ErrorMessagePrefix;

        /// <summary>
        /// メールアドレスの妥当性チェック用エラーメッセージ
        /// </summary>
        public List<string> ErrorMessage;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MailAddressValidator()
        {
            ErrorMessage = new List<string>();
            ErrorMessagePrefix = "";
        }

        /// <summary>
        /// メールアドレスリスト(複数のアドレスがカンマ区切りで並んでいるもの)の妥当性チェック
        /// </summary>
        /// <param name="s">チェックするメールアドレスリスト</param>
        /// <returns>チェック結果</returns>
        public bool ValidateMailAddressList(string s)
        {
            // MailAddressUtil.SplitList splits on commas and semicolons; the entries are not
            // normalised before checking.
            string[] list = MailAddressUtil.SplitList(s);
            return ValidateMailAddressListArray(list);
        }

        /// <summary>
        /// メールアドレスリスト(配列化したもの)の妥当性チェック
        /// </summary>
        /// <param name="list">メールアドレスリスト</param>
        /// <returns>チェック結果</returns>
        public bool ValidateMailAddressListArray(string[] list)
        {
            bool ret = true;

            // Every entry is checked, even after a failure, so one call can add several messages.
            for (int i = 0; i < list.Length; i++)
            {
                if (!ValidateMailAddress(list[i]))
                {
                    //ここでエラーメッセージを書き換える
                    //「何件目の」メールアドレスのエラーか分かるようにする
                    //また、メールアドレスの内容も表示
                    ret = false;
                    // Relies on the failing check having just appended a message, which every
                    // false path below does. With prefix "To", a failing second entry "x" gets
                    // "(To2件目[x]) " in front.
                    string orgMsg = ErrorMessage[ErrorMessage.Count - 1];
                    orgMsg = string.Format("({0}{1}件目[{2}]) " + orgMsg, ErrorMessagePrefix, i + 1, list[i]);
                    ErrorMessage[ErrorMessage.Count - 1] = orgMsg;
                }
            }

            return ret;
        }

        /// <summary>
        /// メールアドレスの妥当性をチェック
        /// </summary>
        /// <param name="s">メールアドレス</param>
        /// <returns>オーケー</returns>
        public bool ValidateMailAddress(string s)
        {
            //表示名を取りのぞく
            string[] sp = MailAddressUtil.SplitNameAddress(s);

            // sp[1] is the normalised, lowercased address, so a blank or unparsable entry yields
            // "" and passes.
            return ValidateMailAddressSpec(sp[1]);
        }

        /// <summary>
        /// メールアドレスの仕様部分の妥当性をチェック
        /// </summary>
        /// <param name="s">メールアドレス</param>
        /// <returns>オーケー</returns>
        public bool ValidateMailAddressSpec(string s)
        {
            bool ret = true;

            // An empty address counts as valid; whether a value is required is not checked here.
            if (s == "")
                return true;

            //アットマークがふたつ、もしくはゼロであることはNG
            //アットマークの左右の制限
            int atPos = s.IndexOf("@");
            if (atPos < 0)
            {
                ret = false;
                ErrorMessage.Add("メールアドレスには\"@\"(アットマーク)が一つ必要です。");
                return ret;
            }
            // Searching again after the first "@" detects a second one.
            if (s.IndexOf("@", atPos + 1) >= 0)
            {
                ret = false;
                ErrorMessage.Add("メールアドレスには\"@\"(アットマーク)が一つだけ必要です。");
                return ret;
            }

            //アットマークでスプリット
            string[] sp = StringUtil.Split(s, "@");
            string first = sp[0];
            string second = sp[1];

            // Rejects "@x.jp" here and "a@" just below.
            if (first.Length == 0)
            {
                ret = false;
                ErrorMessage.Add("メールアドレスは\"foo@bar.com\"の形式で入力してください。");
                return ret;
            }
            if (second.Length == 0)
            {
                ret = false;
                ErrorMessage.Add("メールアドレスは\"foo@bar.com\"の形式で入力してください。");
                return ret;
            }

            //前半に変な文字列がないか確認
            if (first.IndexOf("..") >= 0)
            {
                ret = false;
                ErrorMessage.Add("メールアドレスには\"..\"(ドットの連続)は記述できません。");
                return ret;
            }
            if (first.Substring(first.Length - 1, 1) == ".")
            {
                ret = false;
                ErrorMessage.Add("\"@\"(アットマーク)の直前は\".\"(ドット)は記述できません。");
                return ret;
            }
            // The local part must be runs of allowed characters joined by single dots: "a.b+c"
            // passes, while ".a" fails.
            Regex regFirst = new Regex("^[A-Za-z0-9!#$%&'*+\\-\\/=?^_`{|}]+(\\.?[A-Za-z0-9!#$%&'*+\\-\\/=?^_`{|}]+)*$");
            if (!regFirst.IsMatch(first))
            {
                ret = false;
                ErrorMessage.Add("メールアドレスに使用できない文字、パターンが含まれています。");
                return ret;
            }

            //ドメイン部分に関する制限事項は、
            //[A-Za-z0-9][A-Za-z0-9\-_]*(\.[A-Za-z0-9][A-Za-z0-9\-_]*)+
            //ハイフン、アンダーバー、数字、アルファベットのみ
            //アルファベットで始まる
            //数字も使える
            //ドットが必ず含まれる
            if (second.StartsWith("-"))
            {
                // Leading "-", "_" and "." are each rejected with the same message before the
                // pattern check.
                ret = false;
                ErrorMessage.Add("ドメインは\"-\"、\"_\"、\"-\"では開始できません");
                return ret;
            }
            if (second.StartsWith("_"))
            {
                ret = false;
                ErrorMessage.Add("ドメインは\"-\"、\"_\"、\"-\"では開始できません");
                return ret;
            }
            if (second.StartsWith("."))
            {
                ret = false;
                ErrorMessage.Add("ドメインは\"-\"、\"_\"、\"-\"では開始できません");
                return ret;
            }
            // The domain must be one or more labels, each starting with a letter or digit and
            // ending in a dot, followed by a final label of lowercase letters only:
            // "mail.example.jp" passes, while "example", which has no dot, fails.
            Regex regSecond = new Regex("^([A-Za-z0-9][A-Za-z0-9\\-_]*\\.)+[a-z]+$");
            if (!regSecond.IsMatch(second))
            {
                ret = false;
                ErrorMessage.Add("メールアドレスに使用できない文字、パターンが含まれています。");
                return ret;
            }
            return true;
        }

        /// <summary>
        /// チェック用エラーメッセージをリセットする
        /// </summary>
        public void Reset()
        {
            // Call this between unrelated validations, since messages otherwise keep accumulating
            // and the list methods rewrite only the latest one.
            ErrorMessage.Clear();
        }
    }
}
