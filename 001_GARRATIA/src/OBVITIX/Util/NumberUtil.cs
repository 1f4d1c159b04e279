namespace OBVITIX.Util {
	using System;

	/// <summary>
	/// 数値・真偽値のユーティリティ
	/// </summary>
	public class NumberUtil {

		/// <summary>
		/// 値を型 T（Nullable 可）に変換する。null、DBNull、空文字、変換できない値は default(T)（Nullable は null）
		/// </summary>
		public static T Value<T>(object o) {
			Type t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (o == null || o is DBNull) return default(T);
			if (o is T) return (T)o;
			if (t == typeof(bool)) return (T)(object)BoolValue(o);
			try {
				return (T)Convert.ChangeType(o, t);
			} catch (FormatException) {
				return default(T);
			} catch (InvalidCastException) {
				return default(T);
			} catch (OverflowException) {
				return default(T);
			}
		}

		/// <summary>
		/// 文字列を型 T（Nullable 可）に変換する。変換できなければ default(T)（Nullable は null）
		/// </summary>
		public static T Parse<T>(string s) {
			return Value<T>(s);
		}

		/// <summary>int に変換する（変換できなければ 0）</summary>
		public static int IntValue(object o) {
			return Value<int>(o);
		}

		/// <summary>byte に変換する（変換できなければ 0）</summary>
		public static byte ByteValue(object o) {
			return Value<byte>(o);
		}

		/// <summary>short に変換する（変換できなければ 0）</summary>
		public static short ShortValue(object o) {
			return Value<short>(o);
		}

		/// <summary>long に変換する（変換できなければ 0）</summary>
		public static long LongValue(object o) {
			return Value<long>(o);
		}

		/// <summary>decimal に変換する（変換できなければ 0）</summary>
		public static decimal DecimalValue(object o) {
			return Value<decimal>(o);
		}

		/// <summary>float に変換する（変換できなければ 0）</summary>
		public static float FloatValue(object o) {
			return Value<float>(o);
		}

		/// <summary>double に変換する（変換できなければ 0）</summary>
		public static double DoubleValue(object o) {
			return Value<double>(o);
		}

		/// <summary>
		/// 真偽値に変換する。bool はそのまま、文字列は "true"（大小文字を問わない）か 0 以外の数値で true、数値は 0 以外で true。
		/// null、DBNull、それ以外は false
		/// </summary>
		public static bool BoolValue(object o) {
			if (o == null || o is DBNull) return false;
			if (o is bool) return (bool)o;
			string s = o.ToString().Trim();
			bool b;
			if (bool.TryParse(s, out b)) return b;
			decimal d;
			if (decimal.TryParse(s, out d)) return d != 0;
			return false;
		}

		/// <summary>
		/// true を 1、false を 0 にする
		/// </summary>
		public static int BoolToInt(bool b) {
			return b ? 1 : 0;
		}

		/// <summary>
		/// 数値を書式指定して文字列にする。null、DBNull は ""
		/// </summary>
		public static string Format(object o, string format) {
			IFormattable f = o as IFormattable;
			if (f == null) return StringUtil.StringValue(o);
			return f.ToString(format, null);
		}

		/// <summary>
		/// 真偽値を指定の文字列にする
		/// </summary>
		public static string FormatBool(bool b, string trueText, string falseText) {
			return b ? trueText : falseText;
		}
	}
}
