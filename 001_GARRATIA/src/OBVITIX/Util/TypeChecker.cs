/*
 * Static validation checks for input values: numbers against an inclusive range and, in two
 * overloads, limits on digit counts; date strings that must re-format to exactly the same text;
 * regular-expression matches; and string length counted as Shift_JIS bytes or as UTF-16
 * characters. Each check returns true when the value passes and false otherwise, and any exception
 * raised inside a check is caught and turned into false.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace OBVITIX.Util
{
    /// <summary>
    /// 型のチェッククラス。
    /// </summary>
    public class TypeChecker
    {
        // Sjisのエンコーディングを作っとく
        private static System.Text.Encoding sjisEnc = Encoding.GetEncoding("Shift_JIS");
        
        /// <summary>
        /// Private, so the class is used only through its static methods.
        /// </summary>
        private TypeChecker()
        {
        }

        /// <summary>
        /// 数字の範囲をチェックする
        /// </summary>
        /// <param name="aValue">int型の値</param>
        /// <param name="aMin">最小値</param>
        /// <param name="aMax">最大値</param>
        /// <returns>範囲内ならtrue, 範囲外ならfalse</returns>
        public static bool CheckNumeric( int aValue, int aMin, int aMax ) {
            // Bounds are inclusive: with min 1 and max 10, both 1 and 10 pass and 11 fails; if
            // aMin exceeds aMax, no value passes.
            bool retValue = true;
            try {
                if(aValue < aMin || aValue > aMax) {
                    retValue = false;
                }
            }
            catch {
                retValue = false;
            }
            finally {
            }
            return retValue;
        }

        /// <summary>
        /// 数字の範囲をチェックする
        /// </summary>
        /// <param name="aValue">Double型の値</param>
        /// <param name="aMin">最小値</param>
        /// <param name="aMax">最大値</param>
        /// <returns>範囲内ならtrue, 範囲外ならfalse</returns>
        public static bool CheckNumeric( double aValue, double aMin, double aMax ) {
            bool retValue = true;
            try {
                if(aValue < aMin || aValue > aMax) {
                    retValue = false;
                }
            }
            catch {
                retValue = false;
            }
            finally {
            }
            return retValue;
        }

        /// <summary>
        /// 数字の範囲をチェックする
        /// </summary>
        /// <param name="aValue">Decimal型の値</param>
        /// <param name="aMin">最小値</param>
        /// <param name="aMax">最大値</param>
        /// <returns>範囲内ならtrue, 範囲外ならfalse</returns>
        public static bool CheckNumeric( decimal aValue, decimal aMin, decimal aMax ) {
            bool retValue = true;
            try {
                if(aValue < aMin || aValue > aMax) {
                    retValue = false;
                }
            }
            catch {
                retValue = false;
            }
            finally {
            }
            return retValue;
        }

        /// <summary>
        /// 数字の範囲をチェックする
        /// </summary>
        /// <param name="aValue">double型の値</param>
        /// <param name="aMin">最小値</param>
        /// <param name="aMax">最大値</param>
        /// <param name="scale">有効桁数</param>
        /// <param name="precision">小数桁数</param>
        /// <returns>範囲内ならtrue, 範囲外ならfalse</returns>
        public static bool CheckNumeric( double aValue, int aMin, int aMax, int scale, int precision ) {
            // In this overload scale is the allowed total of digits and precision the allowed
            // fraction digits, the reverse of the decimal overload below; the bounds are whole
            // numbers and inclusive.
            bool retValue = true;
            string beforePoint = "";
            string afterPoint = "";

            try {
                if(aValue < aMin || aValue > aMax) {
                    // 値の範囲チェック
                    retValue = false;

                } else {
                    // 小数点で文字列を分割
                    if(! (aValue.ToString().IndexOf(".") < 0)) {
                        // Digits are counted on aValue.ToString(), which follows the current
                        // culture; e.g. 123.45 splits into "123" and "45".
                        beforePoint = aValue.ToString().Substring(0, aValue.ToString().IndexOf("."));
                        afterPoint = aValue.ToString().Substring(aValue.ToString().IndexOf(".") + 1);
                    } else {
                        beforePoint = aValue.ToString();
                        afterPoint = "";
                    }

                    // Continuing the example with scale 5 and precision 2: 3 + 2 = 5 digits and 2
                    // fraction digits pass, while 123.456 fails here with 6 digits.
                    if(beforePoint.Length + afterPoint.Length > scale) {
                        // 有効桁数をチェック
                        retValue = false;

                    } else if(afterPoint.Length > precision) {
                        // 小数桁数をチェック
                        retValue = false;
                    }
                }
            }
            catch {
                retValue = false;
            }
            finally {
            }
            return retValue;
        }

        /// <summary>
        /// 数字の範囲をチェック
        /// </summary>
        /// <param name="aValue">decimal型の値</param>
        /// <param name="aMin">最小値</param>
        /// <param name="aMax">最大値</param>
        /// <param name="precision">有効桁数</param>
        /// <param name="scale">小数桁数</param>
        /// <returns>範囲内ならtrue, 範囲外ならfalse</returns>
        public static bool CheckNumeric( decimal aValue, decimal aMin, decimal aMax, int precision, int scale ) {
            // Here precision is the allowed total of digits and scale the fraction digits, so
            // precision minus scale digits remain for the integer part.
            bool retValue = true;
            string beforePoint = "";
            string afterPoint = "";

            try {
                if(aValue < aMin || aValue > aMax) {
                    // 値の範囲チェック
                    retValue = false;

                } else {
                    // 小数点で文字列を分割
                    if(! (aValue.ToString().IndexOf(".") < 0)) {
                        // decimal.ToString keeps the stored scale, so 1.50m gives fraction "50"
                        // with 2 digits while 1.5m gives "5".
                        beforePoint = aValue.ToString().Substring(0, aValue.ToString().IndexOf("."));
                        afterPoint = aValue.ToString().Substring(aValue.ToString().IndexOf(".") + 1);
                    } else {
                        beforePoint = aValue.ToString();
                        afterPoint = "";
                    }
                    // Sign and leading zeros are trimmed before counting, so -0.5 has no integer
                    // digits; with precision 5 and scale 2, 999.99 passes and 1000.00 fails with 4
                    // integer digits.
                    if(beforePoint.TrimStart('-', '0').Length > precision - scale) {
                        // 有効桁数をチェック
                        retValue = false;

                    } else if(afterPoint.Length > scale) {
                        // 小数桁数をチェック
                        retValue = false;

                    }
                }
            }
            catch {
                retValue = false;
            }
            finally {
            }
            return retValue;
        }

        /// <summary>
        /// 文字列が、日付としてフォーマットに合致しているかをチェックする。
        /// 日付妥当性と、フォーマットによる厳密な判定を行う。
        /// </summary>
        /// <param name="aDateString">チェックしたい日時</param>
        /// <param name="aFormat">チェックしたいフォーマット</param>
        /// <returns>フォーマットと同じだったらtrue, そうでなければfalse</returns>
        public static bool CheckDateString( string aDateString, string aFormat ) {
            // The string must parse with DateTime.Parse, which follows the current culture, and
            // format back with aFormat to exactly the same text; a one-digit month checked against
            // a two-digit month format fails because it is written back with a leading zero. Null
            // or unparsable input returns false.
            bool retValue = true;
            DateTime dt;
            string buf = "";

            try {
                // 変換
                dt = DateTime.Parse(aDateString);
                // 変換後の値で文字列を書き出す
                buf = dt.ToString(aFormat);

                // 文字列の厳密チェック
                if(buf != aDateString) {
                    retValue = false;
                }

            } catch {
                retValue = false;
            } finally {}

            return retValue;
        }

        
        /// <summary>
        /// フォーマットチェック
        /// </summary>
        /// <param name="aValue">文字列</param>
        /// <param name="format">書式</param>
        /// <returns>書式に合致すればtrue, そうでなければfalse</returns>
        public static bool CheckFormatString( string aValue, string format ) {
            // format is a .NET regular expression and IsMatch looks for a match anywhere, so "a1b"
            // passes the pattern \d unless ^ and $ anchor it; a null value or an invalid pattern
            // throws and gives false.
            bool retValue = true;
            try {
                if(!Regex.IsMatch(aValue, format)) {
                    retValue = false;
                }
            }
            catch {
                retValue = false;
            }
            finally {
            }
            return retValue;
        }
        

        /// <summary>
        /// 文字数のチェック
        /// 注：漢字は一文字２バイトとして考える
        /// </summary>
        /// <param name="aValue">検査する文字列</param>
        /// <param name="aBytes">検査にかけるバイト長</param>
        /// <returns>検査結果</returns>
        public static bool CheckStringLengthByte( string aValue, int aBytes ) {
            // Counts Shift_JIS bytes, where a kanji takes 2 and an ASCII character 1; e.g. 3 kanji
            // and 2 ASCII letters count 8, so a limit of 7 fails. Null throws inside GetByteCount
            // and gives false.
            bool retValue = true;
            try {
                if(sjisEnc.GetByteCount(aValue) > aBytes) {
                    retValue = false;
                }
            }
            catch {
                retValue = false;
            }
            finally {
            }
            return retValue;
        }

        /// <summary>
        /// 文字数のチェック
        /// 注：漢字は一文字１として考える
        /// </summary>
        /// <param name="aValue">検査する文字列</param>
        /// <param name="aLength">検査にかける文字列の長さ</param>
        /// <returns>検査結果</returns>
        public static bool CheckStringLengthWide( string aValue, int aLength ) {
            // Counts UTF-16 code units, so each kanji counts 1 but a character outside the Basic
            // Multilingual Plane counts 2; null gives false through the catch.
            bool retValue = true;
            try {
                if(aValue.Length > aLength) {
                    retValue = false;
                }
            }
            catch {
                retValue = false;
            }
            finally {
            }
            return retValue;
        }       
        
    }
}
