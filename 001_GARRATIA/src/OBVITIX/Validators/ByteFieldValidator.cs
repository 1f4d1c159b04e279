/*
 * Validates byte field values using the base FieldValidator's mProperty, mResource and
 * ErrorMessage. Each check clears ErrorMessage first and, on failure, fills it from a resource
 * format string and returns false.
 */
using System;
using OBVITIX.Util;
using OBVITIX.FieldProperties;

namespace OBVITIX.Validators
{
	/// <summary>
	/// byte型フィールドの検証クラス。
	/// </summary>
	public class ByteFieldValidator : FieldValidator
	{
		#region Constructor
        public ByteFieldValidator() :
            base()
        {
            mProperty = new ByteFieldProperty();
        }

        public ByteFieldValidator(FieldProperty p) :
            base(p)
        {
        }
		#endregion

		#region abstractなメソッドを実装
        public override bool ValidateType(object aValue)
        {
            ErrorMessage = "";
            try
            {
                // Only an already boxed Byte passes; a boxed int 5 or the text "5" fails.
                if (aValue is Byte) return true;
                ErrorMessage = String.Format(mResource.GetString("ERR_INVALID_FORMAT"), mProperty.DisplayName);
                return false;
            }
            catch
            {
                ErrorMessage = String.Format(mResource.GetString("ERR_INVALID_FORMAT"), mProperty.DisplayName);
                return false;
            }
        }

        public override bool ValidateRange(object aValue)
        {
            ErrorMessage = "";
            try
            {
                // The cast needs a ByteFieldProperty; any other property kind throws and is
                // reported as a format error.
                ByteFieldProperty p = (ByteFieldProperty)mProperty;
                // Input is parsed from its text, so "300", "-1" or null throw and are reported as
                // a format error, not a range error; the bounds are then compared inclusively as
                // ints.
                byte v = byte.Parse(aValue.ToString());
                if (!TypeChecker.CheckNumeric((int)v, (int)p.MinValue, (int)p.MaxValue))
                {
                    ErrorMessage = String.Format(mResource.GetString("ERR_INVALID_RANGE"),
                        p.DisplayName, p.MinValue, p.MaxValue);
                    return false;
                }
            }
            catch
            {
                ErrorMessage = String.Format(mResource.GetString("ERR_INVALID_FORMAT"), mProperty.DisplayName);
                return false;
            }
            return true;
        }
		#endregion
	}
}
