/*
 * Checks values for a LongFieldProperty. ValidateType accepts only a boxed Int64, and
 * ValidateRange parses the value's text and compares it with the property's inclusive MinValue and
 * MaxValue. Each call resets ErrorMessage and, on failure, fills it from the ERR_INVALID_FORMAT or
 * ERR_INVALID_RANGE resource.
 */
using System;
using System.Text;
using OBVITIX.Validators;
using OBVITIX.FieldProperties;

namespace OBVITIX.Validators
{
   public class LongFieldValidator : FieldValidator
    {
        public LongFieldValidator() : base() { }
        public LongFieldValidator(FieldProperty p)
            : base(p)
        {

        }

        /// <summary>
        /// タイプバリデーションを行います。
        /// </summary>
        /// <returns>タイプバリデーションが成功したらtrue</returns>
        public override bool ValidateType(object aValue)
        {
            this.ErrorMessage = "";
            try
            {
                
                // The check is on the runtime type, so a boxed Int32 5 or the string "5" fails.
                if (aValue is Int64)
                {
                    return true;
                }
                this.ErrorMessage = String.Format(mResource.GetString("ERR_INVALID_FORMAT"), this.mProperty.DisplayName);
                return false;
            }
            catch
            {
                this.ErrorMessage = String.Format(mResource.GetString("ERR_INVALID_FORMAT"), this.mProperty.DisplayName);
                return false;
            }
        }

        /// <summary>
        /// レンジバリデーションを行います。
        /// </summary>
        /// <returns>レンジバリデーションが成功したらtrue</returns>
        public override bool ValidateRange(object value)
        {
            this.ErrorMessage = "";
            try
            {
                LongFieldProperty p = (LongFieldProperty)this.mProperty;
                // A value that cannot be parsed, text beyond the Int64 range, a null value or a
                // property of another type lands in the catch and reports a format error, not a
                // range error.
                Int64 val = Int64.Parse(value.ToString());
                // Both bounds are inclusive: with MinValue 0 and MaxValue 100, 100 passes and 101
                // gets the range message naming 0 and 100.
                if (p.MinValue <= val && val <= p.MaxValue)
                {
                    return true;
                }
                this.ErrorMessage = String.Format(mResource.GetString("ERR_INVALID_RANGE"), p.DisplayName, p.MinValue, p.MaxValue);
                return false;
            }
            catch
            {
                this.ErrorMessage = String.Format(mResource.GetString("ERR_INVALID_FORMAT"), this.mProperty.DisplayName);
                return false;
            }

        }
    }
}
