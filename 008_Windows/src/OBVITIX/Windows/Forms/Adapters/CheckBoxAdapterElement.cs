/*
 * Binds a CheckBox to a form value. UpdateField turns Checked into an integer with
 * NumberUtil.BoolToInt and runs it through the filter; Render turns the stored value back with
 * NumberUtil.BoolValue.
 */
using System.Windows.Forms;

namespace OBVITIX.Windows.Forms.Adapters
{
	using OBVITIX.Forms;
	using OBVITIX.Forms.Filters;
	using OBVITIX.Validators;
	using OBVITIX.Util;

	public class CheckBoxAdapterElement : FormAdapterElement
	{
		private CheckBox theControl;

		/// <summary>
		/// Leaves the control, filter and validator unassigned.
		/// </summary>
		public CheckBoxAdapterElement()
		{
		}

		public CheckBoxAdapterElement(CheckBox control)
		{
			theControl = control;
			filter = new DefaultFilter();
			validator = new DefaultValidator();
		}

		public CheckBoxAdapterElement(CheckBox control, Filter filter, FieldValidator validator)
		{
			theControl = control;
			// Null arguments fall back to the defaults, so filter and validator are always set
			// after this constructor.
			if(filter == null)
				this.filter = new DefaultFilter();
			else
				this.filter = filter;
			if(validator == null)
				this.validator = new DefaultValidator();
			else
				this.validator = validator;
		}

		public override void UpdateField()
		{
			theValue = filter.FilterValue(NumberUtil.BoolToInt(theControl.Checked));
		}

		public override void Render()
		{
			theControl.Checked = NumberUtil.BoolValue(theValue);
		}
	}
}
