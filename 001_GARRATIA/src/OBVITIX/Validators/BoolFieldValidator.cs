/*
 * Validates boolean field values: the type check passes only values that are already bool, and the
 * range check always passes because a bool has no range.
 */
using System;
using OBVITIX.FieldProperties;

namespace OBVITIX.Validators
{
	/// <summary>
	/// Validates boolean fields.
	/// </summary>
	public class BoolFieldValidator : FieldValidator 
    {
        public BoolFieldValidator()
        {
            // Gives the parameterless form its own BoolFieldProperty, whose DisplayName fills the
            // error text.
            mProperty = new BoolFieldProperty();
        }
        /// <summary>
        /// Constructs
        /// </summary>
        /// <param name="fieldProperty">Field Information</param>
        public BoolFieldValidator(FieldProperty fieldProperty):base(fieldProperty)
        {
        }
        /// <summary>
        /// Validates the Type
        /// </summary>
        /// <param name="aValue">Value</param>
        /// <returns>bool</returns>
        public override bool ValidateType(object aValue)
        {
            // Cleared first so a message from an earlier failed call does not remain after a pass.
            ErrorMessage = "";
            try
            {
                // A string "true", the number 1 and null all fail; the error formats the
                // ERR_INVALID_FORMAT resource with the display name.
                if (aValue is bool) return true;
                ErrorMessage = String.Format(mResource.GetString("ERR_INVALID_FORMAT"),mProperty.DisplayName);
                return false;
            }
            catch 
            {
                ErrorMessage = String.Format(mResource.GetString("ERR_INVALID_FORMAT"),mProperty.DisplayName);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Validates the Range
        /// </summary>
        /// <param name="aValue">Value</param>
        /// <returns>bool</returns>
        public override bool ValidateRange(object aValue)
        {
            ErrorMessage = "";
            return true;
        }
    }
}
