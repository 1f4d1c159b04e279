/*
 * Validates input for decimal fields in three checks. ValidateType tests that the value is a
 * decimal or parses as one. ValidateRange parses it and tests it against the property's MinValue
 * and MaxValue. ValidateFormat tests its digits against the property's Precision and Scale. Each
 * check clears ErrorMessage first and, on failure, fills it from resource messages using the
 * field's display name. mProperty must hold a DecimalFieldProperty, because the range and format
 * checks cast it.
 */
using OBVITIX.Util;
using OBVITIX.FieldProperties;

namespace OBVITIX.Validators {
    using System.Text;

	public class DecimalFieldValidator : FieldValidator {

			//--- コンストラクタ ---

		public DecimalFieldValidator() {
			mProperty = new DecimalFieldProperty();
		}

		public DecimalFieldValidator(FieldProperty p) : base(p) {
		}

			//--- メソッド ---

		/// <summary>
		/// 入力値の型をチェックする
		/// </summary>
		/// <param name="aValue">チェックするオブジェクト（通常は文字列とかが入っている）</param>
		/// <returns>変換可能な入力値であればtrue、変換可能でなければfalse</returns>
		// aValueは入力値がそのまま入っています
		public override bool ValidateType(object aValue) {

			this.ErrorMessage = "";

			try {
				decimal d;
				// A boxed decimal passes at once; anything else is parsed as text in the current
				// culture. A null value throws on ToString, and the catch reports that as a format
				// error.
				if (aValue is decimal || decimal.TryParse(aValue.ToString(), out d)) {
					return true;
				} else {
					this.ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_FORMAT"), 
						this.mProperty.DisplayName);
					return false;
				}

			} catch {
				// 変換できなかったら
				this.ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_FORMAT"), 
					this.mProperty.DisplayName);
				return false;
			}
		}

		/// <summary>
		/// 入力値の上限値・下限値をチェックする
 		/// </summary>
		/// <param name="aValue">チェックするオブジェクト（通常は文字列とかが入っている）</param>
		/// <returns>上限値・下限値の範囲内であればtrue、範囲外であればfalse</returns>
		// aValueは入力値がそのまま入っています
		public override bool ValidateRange(object aValue) {

			this.ErrorMessage = "";

			try {
				DecimalFieldProperty p = (DecimalFieldProperty)mProperty;
				// Text that does not parse throws here and is reported with the format message,
				// not the range message.
				decimal v = decimal.Parse(aValue.ToString());
				if (! TypeChecker.CheckNumeric(v, p.MinValue, p.MaxValue)) {
					this.ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_RANGE"), 
						p.DisplayName, p.MinValue.ToString(), p.MaxValue.ToString());
					return false;
				}
			} catch {
				// 変換できなかったら
				this.ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_FORMAT"), 
					this.mProperty.DisplayName);
				return false;
			}
			return true;
		}

		/// <summary>
		/// 符号、整数部、小数部の有効桁数をチェックする
		/// </summary>
		/// <param name="aValue">チェックするオブジェクト（通常は文字列とかが入っている）</param>
		/// <returns>符号、整数部、小数部の有効桁数が範囲内であればtrue、範囲外であればfalse</returns>
		public override bool ValidateFormat(object aValue) {

			this.ErrorMessage = "";

			if (aValue == null) return true;

			decimal number = NumberUtil.DecimalValue(aValue);

			DecimalFieldProperty p = (DecimalFieldProperty)mProperty;

			// Precision minus Scale gives the integer digits, so Precision 5 and Scale 2 give
			// "000.00".
			string format = new string('0', p.Precision - p.Scale);
			if (p.Scale > 0) {
				format += "." + new string('0', p.Scale);
			}
			// Formatting rounds to Scale decimals. With Precision 5 and Scale 2, 12.346 formats as
			// "012.35", which reads back unequal to the input, so the value is rejected.
			decimal rounded = NumberUtil.DecimalValue(number.ToString(format));
			// The format does not cut off extra integer digits, so they are counted here. 1234.5
			// truncates to "1234", 4 digits, which is more than 3. "#" prints nothing for zero, so
			// 0.5 counts as having no integer digits.
			if (number != rounded || decimal.Truncate(System.Math.Abs(number)).ToString("#").Length > p.Precision - p.Scale) {
				this.ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_FORMAT"), 
					this.mProperty.DisplayName);
				return false;
			} else { 
				return true;
			}
		}
	}
}
