/*
 * Validates double fields against a DoubleFieldProperty and reports failures through ErrorMessage,
 * built from resource strings. ValidateType accepts only values that are already boxed doubles,
 * while ValidateRange parses the value's text and compares it with the property's bounds.
 */
using System.Text;

using OBVITIX.FieldProperties;

namespace OBVITIX.Validators
{
	/// <summary>
	/// 浮動小数点型(double型)の各プロパティの値を検証するクラス
	/// </summary>
	public class DoubleFieldValidator : FieldValidator
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DoubleFieldValidator()
		{
			// The parameterless form supplies a default property, so mProperty is set for the
			// checks below.
			mProperty = new DoubleFieldProperty();
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="p">フィールドプロパティ</param>
		public DoubleFieldValidator(FieldProperties.FieldProperty p)
			: base(p)
		{
		}

		/// <summary>
		/// 型チェック
		/// </summary>
		/// <param name="aValue">チェック対象値</param>
		/// <returns>チェック結果</returns>
		public override bool ValidateType(object aValue)
		{
			ErrorMessage = "";
			try
			{
                // A boxed float, int or numeric string fails here; no conversion is attempted.
                if (aValue is double)
                {
                    return true;
                }
				else
                {
					ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_FORMAT"), mProperty.DisplayName);
					return false;
				}
			}
            catch
            {
                ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_FORMAT"), mProperty.DisplayName);
                return false;
			}
		}

		/// <summary>
		/// 範囲チェック
		/// </summary>
		/// <param name="aValue">チェック対象値</param>
		/// <returns>チェック結果</returns>
		public override bool ValidateRange(object aValue)
		{
			ErrorMessage = "";
			try
			{
				DoubleFieldProperty p = (DoubleFieldProperty)mProperty;
				// Because the text is parsed, a string such as "3.5" can pass the range check even
				// though ValidateType rejects it. Null or unparsable values end in the catch as a
				// format error.
				double val = double.Parse(aValue.ToString());
				if (!OBVITIX.Util.TypeChecker.CheckNumeric(val, p.MinValue, p.MaxValue))
				{
					ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_RANGE"),
						p.DisplayName, p.MinValue, p.MaxValue);
					return false;
				}
			}
			catch
			{
				ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_FORMAT"),
					mProperty.DisplayName);
				return false;
			}
			return true;
		}
	}
}
