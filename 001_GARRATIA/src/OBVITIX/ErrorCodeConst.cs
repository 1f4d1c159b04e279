using System;

namespace OBVITIX
{
    /// <summary> エラーコードを表す定数を定義したクラスです。 </summary>
    public class ErrorCodeConst
    {
        
        /// <summary>入力文字列が多すぎる。</summary>
        public const String ERR_INPUT_TOO_LONG = "ERR_INPUT_TOO_LONG";

        /// <summary>フォーマットが正しくない。</summary>
        public const String ERR_INVALID_FORMAT = "ERR_INVALID_FORMAT";

        /// <summary>範囲が正しくない。</summary>
        public const String ERR_INVALID_RANGE = "ERR_INVALID_RANGE";

		/// <summary>必須入力がない。</summary>
		public const String ERR_REQUIRED_MISSING = "ERR_REQUIRED_MISSING";
		
		/// <summary>存在チェックで失敗した場合。</summary>
		public const String ERR_ELEMENT_NOT_FOUND = "ERR_ELEMENT_NOT_FOUND";
	}
}
