/*
 * Validator for short fields, found by FieldValidator.GetInstance from a ShortFieldProperty. It
 * accepts a boxed short or text that short.TryParse can read, then checks the parsed value against
 * the property's MinValue and MaxValue.
 */
using System.Text;
using OBVITIX.FieldProperties;
using OBVITIX.Util;
using OBVITIX.MessageResources;
namespace OBVITIX.Validators
{
    public class ShortFieldValidator:FieldValidator
    {
        #region Constractor methods
        public ShortFieldValidator() : base() { }
        public ShortFieldValidator(OBVITIX.FieldProperties.FieldProperty p)
            : base(p)
        { }
        #endregion

        /// <summary>
        /// 属性の値のデータ型が適切かどうかの検証を行います。
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public override bool ValidateType(object aValue)
        {
            ErrorMessage = "";

            try
            {
				short s;
				// TryParse accepts only -32768 to 32767, so "40000" or "1.5" fails here with
				// ERR_INVALID_FORMAT before the range step runs.
				if (aValue is short || short.TryParse(aValue.ToString(), out s))
				{
					return true;
				}
				ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_FORMAT"), this.mProperty.DisplayName);
				return false;
            }
            catch
            {
                ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_FORMAT"), this.mProperty.DisplayName);
                return false;
            }
        }
       
        /// <summary>
        /// 属性の値が範囲内かどうかの検証を行います。
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public override bool ValidateRange(object aValue)
        {
            ErrorMessage = "";
            try
            {
                // Any exception here is reported as ERR_INVALID_FORMAT rather than as a range
                // error, including a property that is not a ShortFieldProperty or text that
                // short.Parse rejects.
                OBVITIX.FieldProperties.ShortFieldProperty _property = (OBVITIX.FieldProperties.ShortFieldProperty)this.mProperty;
                int _value = short.Parse(aValue.ToString());
                // Both bounds are cast to int for TypeChecker.CheckNumeric; the range message
                // receives the display name, MinValue and MaxValue.
                if (!TypeChecker.CheckNumeric(_value, (int)_property.MinValue, (int)_property.MaxValue))
                {
                    ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_RANGE"), _property.DisplayName, _property.MinValue, _property.MaxValue);
                    return false;
                }
            }
            catch
            {
                ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_FORMAT"), this.mProperty.DisplayName);
                return false;
            }
            return true;
        }
    }
}
