using System;

namespace OBVITIX
{
	/// <summary> 日付時刻出力書式の定義が記述されているコントロールクラスです。
	/// 現在は、データクラスでの書式指定の使用を想定しているため、
	/// .NETのセキュリティレベルを上げてもほとんどの機能が使用可能です。
	/// XSLで出力する場合はまた別の書式定義を使用してください。
	/// </summary>
	public class DateTimeOutputFormat
	{
		/// <summary>(YYYY/MM/DD hh:mm:ss)</summary>
		public const string LONG_DATETIME = @"yyyy/MM/dd HH:mm:ss";
		/// <summary>(YYYY/MM/DD hh:mm)</summary>
		public const string SMALL_DATETIME = @"yyyy/MM/dd HH:mm";
		/// <summary>(YY/MM/DD hh:mm)</summary>
		public const string SHORT_DATETIME = @"yy/MM/dd HH:mm";
		/// <summary>(YY/MM/DD)</summary>
		public const string SHORT_DATE = @"yy/MM/dd";
		/// <summary>(YYYY/MM/DD)</summary>
		public const string LONG_DATE = @"yyyy/MM/dd";
		/// <summary>(YYYY年MM月DD)</summary>
		public const string LONG_DATE_JP = @"yyyy年MM月dd";
		/// <summary>(YYYYMMDD [区切りなし)</summary>
		public const string LONG_DATE_NO_DELIMITER = @"yyyyMMdd";
		/// <summary>(YYYYMMDD hhmmss [区切りなし])</summary>
		public const string LONG_DATETIME_NO_DELIMITER = @"yyyyMMddHHmmss";
		/// <summary>(YYYYMMDD hhmm [区切りなし])</summary>
		public const string SMALL_DATETIME_NO_DELIMITER = @"yyyyMMddHHmm";

		/// <summary>(hh:mm:ss)</summary>
		public const string LONG_TIME = @"HH:mm:ss";
		/// <summary>(hh:mm)</summary>
		public const string SMALL_TIME = @"HH:mm";
		/// <summary>(hhmmss [区切りなし])</summary>
		public const string LONG_TIME_NO_DELIMITER = @"HHmmss";
		/// <summary>(hhmm [区切りなし])</summary>
		public const string SMALL_TIME_NO_DELIMITER = @"HHmm";
		/// <summary>(DD/MM)</summary>
		public const string DAY_MONTH = @"dd/MM";
		/// <summary>(DDMM [区切りなし])</summary>
		public const string DAY_MONTH_NO_DELIMITER = @"ddMM";
		/// <summary>略語形式(ddMMM)</summary>
		public const string DAY_MONTH_ABBR = @"ddMMM";
		/// <summary>略語形式(ddMMMyyyy)</summary>
		public const string DAY_MONTH_YEAR_ABBR = @"ddMMMyyyy";
		/// <summary>(MM/DD)</summary>
		public const string MONTH_DAY = @"MM/dd";
		/// <summary>(MM月DD)</summary>
		public const string MONTH_DAY_JP = @"MM月dd日";
		/// <summary>MMDD[区切りなし]</summary>
		public const string MONTH_DAY_NO_DELIMITER = @"MMdd";
		/// <summary>MMMdd[区切りなし]name欄表示用</summary>
		public const string MONTH_DAY_ABBR = @"MMMdd";
		/// <summary>(YYYY/MM)</summary>
		public const string YEAR_MONTH = @"yyyy/MM";
		/// <summary>(YYYYMM)</summary>
		public const string YEAR_MONTH_NO_DELIMITER = @"yyyyMM";
		/// <summary>MMM修正（バインダークラス掲示板記事用) name欄表示用</summary>
		public const string YEAR_MONTH_ABBR = @"yyyyMMM";
	}

	/// <summary> チェック正規表現式の定義が記述されているコントロールクラスです。</summary>
	/// <example> RegExpFormat.EMail </example>
	public class RegExpFormat
	{
		//
		// References: The RegularExpressions Object (VBA/WSH). See: http://msdn.microsoft.com/library/default.asp?url=/library/en-us/script56/html/vsobjregexp.asp
		// 
		// xつ以上のあらゆる数形文字は、^ \d+$ です
		// ハイフンの含む最後のあらゆる後引用文は、([^\d-]*-[^\d-]*){4}[^\d-]*$ です
		// Non-nested 括弧の子式は (:Non-nested 括弧 [^\(\)]*(\([^\(\)]*\))| [^\(\)]*)*
		//

		/// <summary>電話番号形式 高画質モードCH番号入力部では使用しないので変更してもいいです。</summary>
		public const string Tel = @"^(\+.+|(0\d+\-)?(\d+\-)\d\d\d\d)$";
		/// <summary>104-0061(3Bytes+Hyphen+4Bytes)</summary>
		public const string PostalCode = @"^\d{3}\-\d{4}$";
		/// <summary>104-?0061(3Bytes+Hyphen?+4Bytes)</summary>
		public const string NormalizePostalCode = @"^\d{3}\-?\d{4}$";
    /// <summary>E-Mail形式</summary>
    public const string EMail = @"^[A-Za-z0-9!#$%&'*+\-\/=?^_`{|}]+(\.?[A-Za-z0-9!#$%&'*+\-\/=?^_`{|}]+)*@(([A-Za-z0-9][A-Za-z0-9\-_]*\.)+[a-z]+)$";
    /// <summary>郵便局メール便利用時に使用される@より左に記載の文字列の形式</summary>
    public const string MailBoxName = @"^[A-Za-z0-9!#$%&'*+\-\/=?^_`{|}]+(\.?[A-Za-z0-9!#$%&'*+\-\/=?^_`{|}]+)*$";    
		/// <summary>ドメイン名。<br/>
		/// ※URLからプロトコル名は除いた文字列とする。(http://は除く)</summary>
    public const string Domain = @"^([A-Za-z0-9][A-Za-z0-9\-_]*\.)+[a-z]+$";
		/// <summary>URL形式</summary>
    public const string Url = @"^(https?://)?([A-Za-z0-9][A-Za-z0-9\-_]*\.)+[\a-z]+(/.*)*$";

		/// <summary>日付(下二桁の年)</summary>
		public const string DATE = @"^(\d{4}|\d{2})[/\-]([0]?\d|1[0-2])[/\-]([0-2]?[0-9]|3[0-1])$";
		/// <summary>日付(年4桁)</summary>
		public const string DATE_LONG = @"^\d{4}[/\-]([0]?\d|1[0-2])[/\-]([0-2]?[0-9]|3[0-1])$";
		/// <summary>日付(年4桁+時分）</summary>
  //ハイフンもマッチさせます。
  public const String DATETIME_SMALL = @"^\d{4}[/\-]([0]?\d|1[0-2])[/\-]([0-2]?[0-9]|3[0-1]) +([01]?[0-9]|2[0-3]):[0-5]?[0-9]$";
		//yyyyMMddHHmm
		public const String DATETIME_SMALL_NO_DELIMITER = @"^\d{4}([0]\d|1[0-2])([0-2]\d|3[0-1])([01]\d|2[0-3])[0-5]\d$";
		/// <summary>日付(年4桁+時分秒）</summary>
  //ハイフンもマッチさせます。
  public const String DATETIME_LONG = @"^\d{4}[/\-]([0]?\d|1[0-2])[/\-]([0-2]?[0-9]|3[0-1]) +([01]?[0-9]|2[0-3]):[0-5]?[0-9]:[0-5]?[0-9]$";
		//yyyyMMddHHmmss
		public const string DATETIME_LONG_NO_DELIMITER = @"^\d{4}([0]\d|1[0-2])([0-2]\d|3[0-1])([01][0-9]|2[0-3])[0-5][0-9][0-5][0-9]$";
		/// <summary>日付(下二桁の年)</summary>
		public const string DATE_SHORT = @"^\d{2}[/\-]([0]?\d|1[0-2])[/\-]([0-2]?[0-9]|3[0-1])$";
		/// <summary>日付(MM/DD)</summary>
		public const string DATE_MONTH_DAY = @"^([0]?\d|1[0-2])[/\-]([0-2]?[0-9]|3[0-1])$";
		/// <summary>日付(MMDD[区切りなし])</summary>
		public const string DATE_MONTH_DAY_NO_DELIMITER = @"^([0]?\d|1[0-2])([0-2][0-9]|3[0-1])$";
		//yyyyMMdd
		public const string DATE_LONG_NO_DELIMITER = @"^\d{4}(0[0-9]|1[012])([012][0-9]|3[01])$";
		//yyMMdd
		public const string DATE_SHORT_NO_DELIMITER = @"^\d{2}(0[0-9]|1[0-2])([012][0-9]|3[01])$";
		//HHmm
		public const string TIME_SMALL_NO_DELIMITER = @"^([0-1]?[0-9]|2[0-3])([0-5][0-9])$";
  //HH:mm
		public const string TIME_SMALL = @"^([0-1]?[0-9]|2[0-3]):([0-5]?[0-9])$";
		//HHmmss
		public const string TIME_LONG_NO_DELIMITER = @"^([0-1]?[0-9]|2[0-3])([0-5][0-9])([0-5][0-9])$";
		//HH:mm:ss
		public const string TIME_LONG =@"^([0-1]?[0-9]|2[0-3]):([0-5]?[0-9]):([0-5]?[0-9])$";
		//24:00表記対応(数字3or4桁,1or2文字のコロン、と06:61（使えない０６︓６１が使われ狂言の対象外）
		public const String TIME_SMALL_24= @"^(([01]?[0-9]|2[0-3]):[0-5]?[0-9]|24:00)$";
		//24:00表記対応(数字2or4桁,1or2文字のコロン、と06:61（使えない０６︓６１が使われ狂言の対象外）
		public const String TIME24_EX = @"^(([01]?[0-9]|2[0-3]):?([0-5]?[0-9])?|24:00|2400)$";
		//日付時刻(時分秒「.小数点以下3桁」)
		public const string TIME_FULL = @"^([0-1]?[0-9]|2[0-3]):([0-5]?[0-9]):([0-5]?[0-9])\.\d+$";
		//日付時刻(時のみ)
		public const string TIME_HOUR_ONLY = @"^([0-1]?[0-9]|2[0-3])$";
	}
	
	/// <summary> 日付時刻入力解析書式の定義が記述されているコントロールクラスです。</summary>
	public class DateTimeInputFormat
	{
		/// <summary>(YYYY/M/d H:m:s)</summary>
		public const string DATETIME_LONG = @"yyyy/M/d H:m:s";
		/// <summary>(YYYY/M/dd HH:mm)</summary>
		public const string DATETIME_SMALL = @"yyyy/M/d H:m";
		/// <summary>(YYYY/M/dd)</summary>
		public const string DATE_LONG = @"yyyy/M/d";
		/// <summary>(YY/M/dd)</summary>
		public const string DATE_SHORT = @"y/M/d";
		/// <summary>(YYYYMMDD [区切りなし)</summary>
		public const string DATE_LONG_NO_DELIMITER = @"yyyyMMdd";
		/// <summary>(YYMMDD [区切りなし)</summary>
		public const string DATE_SHORT_NO_DELIMITER = @"yyMMdd";
		/// <summary>(YYYYMMDDHHmmss [区切りなし])</summary>
		public const string DATETIME_LONG_NO_DELIMITER = @"yyyyMMddHHmmss";
		/// <summary>(YYYYMMDDHHmm [区切りなし])</summary>
		public const string DATETIME_SMALL_NO_DELIMITER = @"yyyyMMddHHmm";
		/// <summary>日略語(dMMM)</summary>
		public const string DAYMONTH_ABBR = @"dMMM";
		/// <summary>日略語(dMMMyyyy)</summary>
		public const string DAYMONTHYEAR_ABBR = @"dMMMyyyy";
		/// <summary>年月日2桁(ddMMyy)</summary>
		public const string DAYMONTHYEAR_SHORT_NO_DELIMITER = @"ddMMyy";
		/// <summary>年月日2桁(dd/MM/yy)</summary>
		public const string DAYMONTHYEAR_SHORT = @"dd/MM/yy";
		/// <summary>月日(M/d)</summary>
		public const string MONTHDAY = @"M/d";
		/// <summary>月日(Mdd [区切りなし])</summary>
		public const string MONTHDAY_NO_DELIMITER = @"Mdd";
	}
}
