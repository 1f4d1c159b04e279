/*
 * Validates date field values in three steps. ValidateType accepts only a boxed DateTime.
 * ValidateFormat checks that formatting with the property's Format and parsing back gives the same
 * instant. ValidateRange checks the value against the property's MinValue and MaxValue. Each step
 * clears ErrorMessage first and fills it from the resource strings on failure, so it reflects only
 * the last check.
 */
using System;
using OBVITIX.FieldProperties;
using OBVITIX.Util;

namespace OBVITIX.Validators
{
	/// <summary>
	/// Summary description for DateFieldValidator.
	/// </summary>
	public class DateFieldValidator : FieldValidator
	{
		public DateFieldValidator()
		{
			this.mProperty = new DateFieldProperty();
		}

		public DateFieldValidator(FieldProperty p):base(p)
		{
		}

		public override bool ValidateType(object aValue)
		{
			this.ErrorMessage = "";

			try
			{
				if (aValue is DateTime)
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

		/// <summary>
		/// DateTime.Parse uses the current culture, and the comparison is exact to the tick.
		/// Example: Format "yyyy/MM/dd" and a value at 10:30 parse back as midnight, so the check
		/// fails. A null value or a non-date property lands in the catch as a format error.
		/// </summary>
		public override bool ValidateFormat(object aValue)
		{
			// DataTime
			ErrorMessage = "";
			try
			{
				DateFieldProperty p = (DateFieldProperty)mProperty;
				DateTime val = (DateTime)aValue;
                string strOrg = val.ToString(p.Format);

				DateTime newDate = DateTime.Parse(strOrg);
				if (newDate.CompareTo(val)==0)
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
			// DataTime
			ErrorMessage = "";

			if (aValue == null)
			{
				ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_FORMAT"), mProperty.DisplayName);
				return false;
			}

			if (!(aValue is DateTime))
			{
				ErrorMessage = string.Format(mResource.GetString("ERR_INVALID_FORMAT"), mProperty.DisplayName);
				return false;
			}

			DateTime val = (DateTime)aValue;
			// This cast sits outside any try, so a property of another type throws
			// InvalidCastException to the caller.
			DateFieldProperty p = (DateFieldProperty)mProperty;
			if (!DateUtil.IsInRange(val, p.MinValue, p.MaxValue))
			{
				// The range message shows the display name and both bounds formatted as long
				// dates.
				ErrorMessage = string.Format(
						mResource.GetString("ERR_INVALID_RANGE"),
						p.DisplayName,
						DateUtil.FormatLongDate(p.MinValue),
						DateUtil.FormatLongDate(p.MaxValue));
				return false;
			}
			return true;
		}
	}
}
