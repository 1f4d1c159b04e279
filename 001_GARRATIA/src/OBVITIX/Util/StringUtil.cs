/*
 * Static string helpers for input cleanup and display: null-tolerant trimming, slicing and
 * splitting, Shift_JIS byte counting and byte-bounded truncation, full-width to half-width
 * conversion, and byte, string and hex conversions. Most helpers turn a null input into an empty
 * string instead of throwing. Narrow is the shared core of ToNarrow and the three Normalize
 * methods. Only ToNarrow asks it to convert katakana as well, through the WideKana and NarrowKana
 * tables that NarrowKanaChar reads in parallel.
 */
namespace OBVITIX.Util {
	using System;
	using System.Collections.Generic;
	using System.Security.Cryptography;
	using System.Text;

	/// <summary>
	/// 文字列のユーティリティ
	/// </summary>
	public class StringUtil {

		/// <summary>正規化の方法</summary>
		public enum NormalizeMode {
			/// <summary>英数記号・空白を半角にして前後の空白を除く</summary>
			Default
		}

		// 全角カナ → 半角カナ（ｦ～ﾝ、｡｢｣､･ の並びに対応）
		private const string WideKana = "ヲァィゥェォャュョッーアイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤユヨラリルレロワン。「」、・";
		/// <summary>
		/// Must keep the same length and order as WideKana: a character found at index i of
		/// WideKana is replaced by the character at index i here.
		/// </summary>
		private const string NarrowKana = "ｦｧｨｩｪｫｬｭｮｯｰｱｲｳｴｵｶｷｸｹｺｻｼｽｾｿﾀﾁﾂﾃﾄﾅﾆﾇﾈﾉﾊﾋﾌﾍﾎﾏﾐﾑﾒﾓﾔﾕﾖﾗﾘﾙﾚﾛﾜﾝ｡｢｣､･";

		private static Encoding ShiftJis {
			// The encoding is looked up on every call, and GetEncoding throws if the runtime does
			// not provide Shift_JIS.
			get { return Encoding.GetEncoding("shift_jis"); }
		}

		/// <summary>
		/// null、DBNull を "" とし、それ以外は文字列にする
		/// </summary>
		public static string StringValue(object o) {
			if (o == null || o is DBNull) return "";
			return o.ToString();
		}

		/// <summary>
		/// 前後の空白（全角空白を含む）を除く。null は ""
		/// </summary>
		public static string Trim(string s) {
			if (s == null) return "";
			return s.Trim();
		}

		/// <summary>
		/// 左から指定文字数を取り出す
		/// </summary>
		public static string Left(string s, int length) {
			if (s == null || length <= 0) return "";
			if (s.Length <= length) return s;
			return s.Substring(0, length);
		}

		/// <summary>
		/// 右から指定文字数を取り出す
		/// </summary>
		public static string Right(string s, int length) {
			if (s == null || length <= 0) return "";
			if (s.Length <= length) return s;
			return s.Substring(s.Length - length);
		}

		/// <summary>
		/// Shift_JIS でのバイト数（全角は2、半角は1）
		/// </summary>
		public static int LengthB(string s) {
			if (s == null) return 0;
			return ShiftJis.GetByteCount(s);
		}

		/// <summary>
		/// 左から Shift_JIS で指定バイト数に収まるだけ取り出す（全角文字は分断しない）
		/// </summary>
		public static string LeftB(string s, int length) {
			if (s == null) return "";
			Encoding enc = ShiftJis;
			int bytes = 0;
			int i = 0;
			for (; i < s.Length; i++) {
				// Each character is counted on its own so the cut falls between characters. With
				// length 3 and "aあb", bytes run 1, 3, 4, and the loop stops at i = 2, returning
				// "aあ".
				bytes += enc.GetByteCount(s.Substring(i, 1));
				if (bytes > length) break;
			}
			// When the whole string fits, i equals s.Length and the full string is returned. A
			// length of 0 or less stops at i = 0 and returns an empty result.
			return s.Substring(0, i);
		}

		/// <summary>
		/// 文字列を指定回数繰り返す
		/// </summary>
		public static string Repeat(string s, int count) {
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < count; i++) {
				sb.Append(s);
			}
			return sb.ToString();
		}

		/// <summary>
		/// 区切り文字列で分割する
		/// </summary>
		public static string[] Split(string s, string separator) {
			if (s == null) return new string[] { "" };
			return s.Split(new string[] { separator }, StringSplitOptions.None);
		}

		/// <summary>
		/// 最初の区切り文字列でキーと値の2つに分ける（前後の空白は除く）。区切りがなければ値は ""
		/// </summary>
		public static string[] SplitKeyValue(string s, string separator) {
			s = Trim(s);
			int index = s.IndexOf(separator);
			if (index < 0) return new string[] { s, "" };
			// Only the first separator splits: "key = a=b" with "=" gives "key" and "a=b".
			return new string[] { s.Substring(0, index).Trim(), s.Substring(index + separator.Length).Trim() };
		}

		/// <summary>
		/// 区切り文字列で連結する
		/// </summary>
		public static string Join(IEnumerable<string> list, string separator) {
			return string.Join(separator, list);
		}

		/// <summary>
		/// 改行（CR、LF）を除く
		/// </summary>
		public static string DeleteNewLine(string s) {
			if (s == null) return "";
			return s.Replace("\r", "").Replace("\n", "");
		}

		/// <summary>
		/// すべての空白文字（全角空白、タブを含む）を除く
		/// </summary>
		public static string DeleteAllWhiteSpace(string s) {
			if (s == null) return "";
			StringBuilder sb = new StringBuilder();
			foreach (char c in s) {
				if (!char.IsWhiteSpace(c)) sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// 制御文字（\r \n \t \b など）を除く
		/// </summary>
		public static string DeleteEscapeSequence(string s) {
			if (s == null) return "";
			StringBuilder sb = new StringBuilder();
			foreach (char c in s) {
				if (!char.IsControl(c)) sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// 全角を半角にする（英数記号、空白、カナ、句読点。StrConv の Narrow 相当）
		/// </summary>
		public static string ToNarrow(string s) {
			return Narrow(s, true);
		}

		/// <summary>
		/// 数値入力の正規化（半角化、桁区切りの除去、前後の空白の除去）
		/// </summary>
		public static string NormalizeNumeric(string s) {
			// Commas are removed after narrowing, so a full-width comma is turned into ',' first
			// and then stripped too: "１，２３４" gives "1234".
			return Narrow(s, false).Replace(",", "").Trim();
		}

		/// <summary>
		/// 日時入力の正規化（半角化、前後の空白の除去）
		/// </summary>
		public static string NormalizeDateTime(string s) {
			return Narrow(s, false).Trim();
		}

		/// <summary>
		/// 文字列入力の正規化
		/// </summary>
		public static string NormalizeString(string s, NormalizeMode mode) {
			return Narrow(s, false).Trim();
		}

		// 全角英数記号 (FF01-FF5E) と全角空白を半角に。kana のときはカナ・句読点も半角に（濁点は分ける）
		private static string Narrow(string s, bool kana) {
			if (s == null) return "";
			StringBuilder sb = new StringBuilder();
			foreach (char c in s) {
				// In the full-width ASCII block, subtracting 0xFEE0 maps U+FF21 'Ａ' to 'A' and
				// U+FF10 '０' to '0'.
				if (c >= '\uFF01' && c <= '\uFF5E') {
					sb.Append((char)(c - 0xFEE0));
				} else if (c == '\u3000') {
					sb.Append(' ');
				} else if (kana && c >= '\u30A1' && c <= '\u30FA') {
					// Decomposition splits a voiced kana into its base plus a combining mark, so ガ
					// becomes カ and U+3099, which then map to ｶ and ﾞ. One wide character can
					// therefore yield two narrow ones.
					foreach (char d in c.ToString().Normalize(NormalizationForm.FormD)) {
						sb.Append(NarrowKanaChar(d));
					}
				} else if (kana) {
					// In kana mode, other characters also go through the table, which picks up
					// 。「」、・ and standalone voicing marks. Anything not listed passes through
					// unchanged.
					sb.Append(NarrowKanaChar(c));
				} else {
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		private static char NarrowKanaChar(char c) {
			// Both the combining marks (U+3099, U+309A) and the spacing marks (U+309B, U+309C) map
			// to the half-width voicing marks.
			if (c == '\u3099' || c == '\u309B') return '\uFF9E';	// ゛
			if (c == '\u309A' || c == '\u309C') return '\uFF9F';	// ゜
			int index = WideKana.IndexOf(c);
			return index < 0 ? c : NarrowKana[index];
		}

		/// <summary>
		/// バイト配列を16進文字列にする
		/// </summary>
		public static string BytesToHexString(byte[] bytes) {
			return ByteArrayUtil.ToHexString(bytes);
		}

		/// <summary>
		/// 16進文字列をバイト配列にする
		/// </summary>
		public static byte[] HexStringToBytes(string s) {
			return ByteArrayUtil.FromHexString(s);
		}

		/// <summary>
		/// バイト配列を1バイト1文字（ISO-8859-1）の文字列にする（StringToBytesで元に戻る）
		/// </summary>
		public static string BytesToString(byte[] bytes) {
			return ByteArrayUtil.ToString(bytes, Encoding.GetEncoding(28591));
		}

		/// <summary>
		/// BytesToStringで作った文字列をバイト配列に戻す
		/// </summary>
		public static byte[] StringToBytes(string s) {
			return ByteArrayUtil.FromString(s, Encoding.GetEncoding(28591));
		}

		/// <summary>
		/// 推測できないランダムなキー（32バイトの16進文字列）を作る
		/// </summary>
		public static string GenerateRandomKey() {
			byte[] bytes = new byte[32];
			// The 32 bytes come from the cryptographic random generator before hex encoding.
			using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider()) rng.GetBytes(bytes);
			return ByteArrayUtil.ToHexString(bytes);
		}
	}
}
