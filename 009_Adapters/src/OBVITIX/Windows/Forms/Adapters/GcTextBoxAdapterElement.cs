/*
 * Binds a GcTextBox's text to the adapter's stored value. UpdateField runs the text through the
 * filter, and Render writes theValue back, applying the optional composite format only while
 * isValid is true, so a value that failed validation is shown again unformatted.
 */
namespace OBVITIX.Windows.Forms.Adapters
{
	using System;
	using GrapeCity.Win.Editors;
	using OBVITIX;
	using OBVITIX.Forms;
	using OBVITIX.Util;

	public class GcTextBoxAdapterElement : FormAdapterElement
	{
		private GcTextBox theControl;
		private string outputFormat;

		public GcTextBoxAdapterElement()
		{
		}

		/// <summary>
		/// Null filter or validator arguments are replaced by DefaultFilter and DefaultValidator,
		/// and the empty output format makes Render use StringUtil.StringValue.
		/// </summary>
		public GcTextBoxAdapterElement(GcTextBox control, OBVITIX.Forms.Filters.Filter filter, OBVITIX.Validators.FieldValidator validator)
		{
			theControl = control;
			if (filter == null)
				this.filter = new OBVITIX.Forms.Filters.DefaultFilter();
			else
				this.filter = filter;
			if (validator == null)
				this.validator = new OBVITIX.Validators.DefaultValidator();
			else
				this.validator = validator;

			outputFormat = "";
		}

		public GcTextBoxAdapterElement(GcTextBox control,
			OBVITIX.Forms.Filters.Filter filter,
			OBVITIX.Validators.FieldValidator validator,
			string format)
		{
			theControl = control;
			if (filter == null)
				this.filter = new OBVITIX.Forms.Filters.DefaultFilter();
			else
				this.filter = filter;
			if (validator == null)
				this.validator = new OBVITIX.Validators.DefaultValidator();
			else
				this.validator = validator;

			outputFormat = format;
		}

		public override void UpdateField()
		{
			if (filter != null)
			{
				theValue = filter.FilterValue(theControl.Text);
			}
			else
			{
				theValue = theControl.Text;
			}
		}

		public override void Render()
		{
			if (isValid)
			{
				// format the value
				if (outputFormat == "")
					theControl.Text = StringUtil.StringValue(theValue);
				else
				{
					// Wraps the format as a composite item: "N2" gives "{0:N2}", so 1234.5 renders
					// as "1,234.50" under a culture with comma grouping.
					string fmtstr = "{0:" + outputFormat + "}";
					theControl.Text = String.Format(fmtstr, theValue);
				}
			}
			else
			{
				// redisplay as is
				theControl.Text = StringUtil.StringValue(theValue);
			}
		}
	}
}
