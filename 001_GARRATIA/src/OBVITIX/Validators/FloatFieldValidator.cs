/*
 * Validates float fields. ValidateType accepts only a boxed float, so even a double fails.
 * ValidateRange converts the value through ToString and double.Parse, then checks it against the
 * property's bounds with TypeChecker.CheckNumeric.
 */
using OBVITIX.FieldProperties;
using OBVITIX.Util;

namespace OBVITIX.Validators
{
	/// <summary>
	/// Summary description for FloatFieldValidator.
	/// </summary>
	public class FloatFieldValidator : FieldValidator
	{
		public FloatFieldValidator()
		{
			this.mProperty = new FloatFieldProperty();
		}
		public FloatFieldValidator(FieldProperty p) : base(p)
		{
		}

		public override bool ValidateType(object aValue)
		{
			ErrorMessage = "";

			try
			{
				if (aValue is float)
				{
					return true;
				}
				ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_FORMAT"), mProperty.DisplayName);
				return false;
			}
			catch 
			{
				ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_FORMAT"), mProperty.DisplayName);
				return false;
			}
		}

		public override bool ValidateRange(object aValue)
		{
			ErrorMessage = "";

			try
			{
				FloatFieldProperty p = (FloatFieldProperty)mProperty;
				// Round-trips through text in the current culture. A null value or unparseable
				// text throws here and is reported as a format error rather than a range error.
				double val = double.Parse(aValue.ToString());
				if (!TypeChecker.CheckNumeric(val,(double)p.MinValue , (double)p.MaxValue))
				{
					ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_RANGE"),p.DisplayName,p.MinValue,p.MaxValue);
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
	}
}
