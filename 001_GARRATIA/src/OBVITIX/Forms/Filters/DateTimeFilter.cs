/*
 * Converts a date or time input to a DateTime by passing it through DateUtil with inputFormat.
 * Text is normalized first, then parsed as a time when the pattern starts with "H" and as a date
 * otherwise. Text that cannot be parsed becomes null or is returned as text, depending on
 * NullOnError.
 */
using System;
using OBVITIX.Util;

namespace OBVITIX.Forms.Filters
{
    public class DateTimeFilter:Filter
    {
        private string inputFormat;
		public DateTimeFilter() : base()
		{
			// The default pattern is "yyyy/M/d"; NullOnError starts false in both constructors
			// that don't take it.
			this.inputFormat = "yyyy/M/d";
			this.nullOnError = false;
		}
		public DateTimeFilter( string inputFormat ) : base()
		{
			this.inputFormat = inputFormat;
			this.nullOnError = false;
		}
		public DateTimeFilter( string inputFormat, bool nullOnError ) : base()
		{
			this.inputFormat = inputFormat;
			this.nullOnError = nullOnError;
		}

        private bool nullOnError;
        
        /// <summary>
        /// 入力エラーの場合の動作を取得/設定します。
        /// </summary>
        public bool NullOnError
        {
            get
            {
                return this.nullOnError;
            }
            set
            {
                this.nullOnError = value;
            }
        }

        public override object FilterValue(object o)
        {
            if (o == null) return null;
            string s;
            // A DateTime input is formatted with inputFormat and parsed back with the same
            // pattern; the cast assumes that parse yields a value.
            if (o is System.DateTime)
            {
                s = DateUtil.Format(o, this.inputFormat);
                DateTime aDate = (DateTime)DateUtil.Parse(s, this.inputFormat);
                return aDate;
            }
            else
            {
                s = StringUtil.NormalizeDateTime(o.ToString());
                // Blank text after normalization means no value, so null is returned whatever
                // NullOnError is.
                if( s == "" ) return null;
                DateTime? _date = null;
                if (this.inputFormat.StartsWith("H"))
                {
                    _date = DateUtil.ParseTime(s);
                }
                else
                {
                    _date = DateUtil.Parse(s);
                }
                if (!_date.HasValue)
                {
                    if (this.nullOnError)
                    {
                        return null;
                    }
                    else
                    {
                        // The normalized text, not the raw input, is returned, so the result here
                        // is a string rather than a DateTime.
                        return s;
                    }
                }
                else //parse成功した場合
                {
                    // The value is reformatted with inputFormat, then parsed without a pattern,
                    // and comes back as a boxed DateTime, or null if that parse fails.
                    string formatted = DateUtil.Format(_date, this.inputFormat);
                    _date = DateUtil.Parse(formatted);
                    return _date;
                }
            }
        }
    }
}
