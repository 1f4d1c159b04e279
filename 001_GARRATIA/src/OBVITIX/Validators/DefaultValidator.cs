/*
 * Validator that accepts any value, null included, by always returning true.
 */
namespace OBVITIX.Validators
{
	/// <summary>入力されたどのような値でもvalidとするデフォルトバリデータです。</summary>
	public class DefaultValidator : FieldValidator
	{
		public override bool Validate(object aValue)
		{
			return true;
		}
	}
}
