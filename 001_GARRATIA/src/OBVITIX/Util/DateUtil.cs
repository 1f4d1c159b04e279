namespace OBVITIX.Util {
	using System;
	using System.Globalization;

	/// <summary>
	/// 日付のユーティリティ
	/// </summary>
	public class DateUtil {

		// ParseTime で受け付ける時刻の形式（hh:mm[:ss] または hhmm[ss]）
		private static readonly string[] TimeFormats = new string[] { "H:m", "H:m:s", "HHmm", "HHmmss" };

		/// <summary>
		/// 日時に変換する。null、DBNull、空文字、変換できない値は null
		/// </summary>
		public static DateTime? DateValue(object o) {
			if (o == null || o is DBNull) return null;
			if (o is DateTime) return (DateTime)o;
			return Parse(o.ToString());
		}

		/// <summary>
		/// 日時文字列を解析する。解析できなければ null
		/// </summary>
		public static DateTime? Parse(string s) {
			DateTime d;
			if (s != null && DateTime.TryParse(s.Trim(), out d)) return d;
			return null;
		}

		/// <summary>
		/// 書式を指定して日時文字列を解析する。解析できなければ null
		/// </summary>
		public static DateTime? Parse(string s, string format) {
			DateTime d;
			if (s != null && DateTime.TryParseExact(s.Trim(), format, null, DateTimeStyles.None, out d)) return d;
			return null;
		}

		/// <summary>
		/// 時刻文字列（hh:mm[:ss] または hhmm[ss]）を本日の日時として解析する。解析できなければ null
		/// </summary>
		public static DateTime? ParseTime(string s) {
			if (s == null) return null;
			s = s.Trim();
			if (s.IndexOf(':') < 0 && s.Length % 2 == 1) s = "0" + s;	// hmm → hhmm
			DateTime d;
			if (DateTime.TryParseExact(s, TimeFormats, null, DateTimeStyles.None, out d)) return d;
			return null;
		}

		/// <summary>
		/// 日時を書式指定して文字列にする。null、DBNull、日時でない値は ""
		/// </summary>
		public static string Format(object o, string format) {
			DateTime? d = DateValue(o);
			if (!d.HasValue) return "";
			return d.Value.ToString(format);
		}

		/// <summary>
		/// 日付を長い形式（yyyy年M月d日）で文字列にする
		/// </summary>
		public static string FormatLongDate(DateTime d) {
			return d.ToString("D", Util.JPCulture());
		}

		/// <summary>
		/// 日時が最小値以上、最大値以下であるか
		/// </summary>
		public static bool IsInRange(DateTime d, DateTime min, DateTime max) {
			return min <= d && d <= max;
		}
	}
}
