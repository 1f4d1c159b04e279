/*
 * Validates int fields. ValidateType accepts only boxed ints. ValidateRange parses the value's
 * text as an int and checks it against the IntFieldProperty bounds, writing resource-based
 * messages to ErrorMessage.
 */
using System.Text;

using OBVITIX.FieldProperties;
using OBVITIX.Util;

namespace OBVITIX.Validators
{
	/// <summary>
	/// 整数型の各プロパティの値を検証するクラス
	/// </summary>
	public class IntFieldValidator : FieldValidator
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public IntFieldValidator()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="p">フィールドプロパティ</param>
		public IntFieldValidator(FieldProperties.FieldProperty p)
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
				// An exact type test: a long or a string such as "5" is rejected.
				if (aValue is int)
				{
					// OK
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
			return true;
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
				// mProperty must be an IntFieldProperty. Any other property type, a null value, or
				// text outside the int range ends in the catch as a format error.
				IntFieldProperty p = (IntFieldProperty)mProperty;
				int val = int.Parse(aValue.ToString());
				if (!TypeChecker.CheckNumeric(val, p.MinValue, p.MaxValue))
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
