/*
 * Validates string fields against a StringFieldProperty: the type, a length between MinLength and
 * MaxLength, and an optional regular-expression format. Each check clears ErrorMessage first and
 * fills it from resource strings on failure.
 */
using System.Text;


namespace OBVITIX.Validators
{
	/// <summary>
	/// 文字列型の各プロパティの値を検証するクラス
	/// </summary>
	public class StringFieldValidator:FieldValidator
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public StringFieldValidator()
		{
			mProperty = new FieldProperties.StringFieldProperty();
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="p">フィールドプロパティ</param>
		public StringFieldValidator(FieldProperties.FieldProperty p)
			:base(p)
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
				// Only a value whose ToString throws, such as null, fails the type check.
				string p = aValue.ToString();
			}
			catch
			{
				ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_FORMAT"), mProperty.DisplayName );
				return false;
			}
			return true;
		}

		/// <summary>
		/// 桁チェック
		/// </summary>
		/// <param name="aValue">チェック対象値</param>
		/// <returns>チェック結果</returns>
		public override bool ValidateLength(object aValue)
		{
			ErrorMessage = "";
			try
			{
				OBVITIX.FieldProperties.StringFieldProperty p = (OBVITIX.FieldProperties.StringFieldProperty)mProperty;
				string text = aValue.ToString();
				int length = 0;
				// With UseWideChar every character counts as one; otherwise the length comes from
				// StringUtil.LengthB.
				if (p.UseWideChar)
				{
					length = text.Length;
				}
				else
				{
                    length = OBVITIX.Util.StringUtil.LengthB(text);
				}
				// Both bounds are inclusive: MinLength 1 and MaxLength 10 accept lengths 1 through
				// 10.
				if (p.MinLength <= length && length <= p.MaxLength)
				{
					//OK
				}
				else
				{
					//文字数チェックエラー
					ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_RANGE"), mProperty.DisplayName, p.MinLength+"文字", p.MaxLength+"文字");
					return false;
				}
			}
			catch
			{
				ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_FORMAT"), mProperty.DisplayName );
				return false;
			}
			return true;
		}

		/// <summary>
		/// 書式チェック
		/// </summary>
		/// <param name="aValue">チェック対象値</param>
		/// <returns>チェック結果</returns>
		public override bool ValidateFormat(object aValue)
		{
			ErrorMessage = "";
			try
			{
				OBVITIX.FieldProperties.StringFieldProperty p = (OBVITIX.FieldProperties.StringFieldProperty)mProperty;
				string text = aValue.ToString();
				// An empty Format skips the pattern test and returns at once, so the final length
				// check is not reached.
				if (p.Format == "")
					return true;
				if (!OBVITIX.Util.TypeChecker.CheckFormatString(text, p.Format))	//Regex
				{
					ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_FORMAT"), mProperty.DisplayName );
					return false;					
				}
				
			}
			catch
			{
				ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_FORMAT"), mProperty.DisplayName );
				return false;
			}
			// After a successful pattern match, the result comes from the base class's
			// ValidateLength.
			return base.ValidateLength(aValue);
		}
	}
}
