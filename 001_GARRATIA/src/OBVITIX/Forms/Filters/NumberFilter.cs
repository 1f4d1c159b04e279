/*
 * Normalizes numeric text and converts it to T. It strips the sign and redundant zeros, optionally
 * cuts the digits to the configured precision and scale, then rebuilds a canonical string and
 * parses it. The result may be a T, default(T), the rebuilt text or an empty string, depending on
 * the input and on zeroOnError. The constructors set precision, scale and the two flags, and
 * FilterValue reads them on every call.
 */
using System;
using System.Text.RegularExpressions;
using OBVITIX.FieldProperties;
using OBVITIX.Util;

namespace OBVITIX.Forms.Filters
{
	/// <summary>
	/// Summary description for NumberFilter.
	/// </summary>
	public class NumberFilter<T> : Filter
	{
		///////////////////////////////////////////////////////////////////////
		//	Fields
		///////////////////////////////////////////////////////////////////////
		private int precision;
		private int scale;
		private bool truncateOnExceed;
		private bool zeroOnError;

		///////////////////////////////////////////////////////////////////////
		//	Constructors / Destructor
		///////////////////////////////////////////////////////////////////////
		public NumberFilter()
		{
			// With no arguments the filter allows 28 digits and no decimals, and does not
			// truncate.
			this.precision = 28;
			this.scale = 0;
			this.truncateOnExceed = false;
			this.zeroOnError = false;
		}
		public NumberFilter(int precision, int scale)
		{
			this.precision = precision;
			this.scale = scale;
			// Unlike the parameterless version, this constructor turns truncation on.
			this.truncateOnExceed = true;
			this.zeroOnError = false;
		}
		public NumberFilter(int precision, int scale, bool truncateOnExceed)
		{
			this.precision = precision;
			this.scale = scale;
			this.truncateOnExceed = truncateOnExceed;
			this.zeroOnError = false;
		}
		public NumberFilter(int precision, int scale, bool truncateOnExceed, bool zeroOnError)
		{
			this.precision = precision;
			this.scale = scale;
			this.truncateOnExceed = truncateOnExceed;
			this.zeroOnError = zeroOnError;
		}
		/// <summary>
		/// truncateOnExceed is not assigned here, so it keeps its default of false.
		/// </summary>
		public NumberFilter(FieldProperty prop)
		{
			this.precision = prop.Precision;
			this.scale = prop.Scale;
			this.zeroOnError = false;
		}
		public NumberFilter(FieldProperty prop, bool truncateOnExceed)
		{
			this.precision = prop.Precision;
			this.scale = prop.Scale;
			this.truncateOnExceed = truncateOnExceed;
			this.zeroOnError = false;
		}
		public NumberFilter(FieldProperty prop, bool truncateOnExceed, bool zeroOnError)
		{
			this.precision = prop.Precision;
			this.scale = prop.Scale;
			this.truncateOnExceed = truncateOnExceed;
			this.zeroOnError = zeroOnError;
		}

		///////////////////////////////////////////////////////////////////////
		//	Methods
		///////////////////////////////////////////////////////////////////////
		public override object FilterValue(object o)
		{
			// Null input yields an empty string, not T; blank text after normalization yields
			// default(T).
			if(null == o) return "";
			string s = o.ToString();

			s = StringUtil.NormalizeNumeric(s);

			if("" == s) return default(T);

			// Only the first two parts are used, so any text after a second "." is dropped.
			string[] numbersArray = StringUtil.Split(s, ".");
			int sign = 1;	// sign of this number
			if(numbersArray[0].StartsWith("-")) sign = -1;

            // 余分な 0/+/- を除去
            string integerPart = Regex.Replace(numbersArray[0], @"^[+\-]?0*", "");
            if("" == integerPart) integerPart = "0";

			string decimalPart = "";
			if(numbersArray.Length > 1) {
                // Trailing zeros go, so "500" becomes "5" and "000" becomes "0". Input without a
                // "." leaves the decimal part empty, so no point is added.
                decimalPart = Regex.Replace(numbersArray[1], "0*$", "");
			    if("" == decimalPart) decimalPart = "0";
            }

			if(this.truncateOnExceed) {
                // Cuts the integer part to precision − scale characters with StringUtil.Right and
                // the decimal part to scale with StringUtil.Left. Example: precision 5 and scale 2
                // give widths 3 and 2.
                integerPart = StringUtil.Right(integerPart, this.precision - this.scale);
                decimalPart = StringUtil.Left(decimalPart, this.scale);
			}

            // 作業用文字列
            string temp = "";
            if(sign < 0)
                temp += "-";
            temp += integerPart;
            if(decimalPart != "")
                temp += "." + decimalPart;

            // 作業用文字列をフィールドの型に変換する
            T retObj = NumberUtil.Parse<T>(temp);

			// 0 または 変換に失敗した場合の処置
            T retZero = NumberUtil.Parse<T>("0");
            // A null from NumberUtil.Parse signals failure; the caller then gets zero or the
            // rebuilt text.
            if(retObj == null) {
				if (this.zeroOnError)
	                return retZero;
				else
					return temp;
            }
            else {
                string retstr = retObj.ToString();
                // Example: "-0.00" rebuilds as "-0.0", parses to zero and matches the pattern, so
                // zero is returned.
                if(retstr == "0" || retstr == "0.0") {
                    // a zero with any decimals or sign, but a lone "-" holds no digit and stays text
                    if(temp == "0" || temp == "0.0" || (Regex.IsMatch(s, @"\d") && Regex.IsMatch(temp, @"^-?0(\.0+)?$"))) {
                        return retZero;
                    }
                    else {
						if (this.zeroOnError)
		                    return retZero;
						else
							return temp;
                    }
                }
                else {
                    return retObj;
                }
            }
		}
	}
}
