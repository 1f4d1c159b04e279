/*
 * Binds a GcDate editor to the adapter's stored value: UpdateField copies the control's Value into
 * theValue, through the filter when one is set, and Render converts it back with
 * DateUtil.DateValue.
 */
namespace OBVITIX.Windows.Forms.Adapters
{
	using GrapeCity.Win.Editors;
	using OBVITIX.Forms;
	using OBVITIX.Util;

	public class GcDateAdapterElement : FormAdapterElement
	{
		private GcDate theControl;

		/// <summary>
		/// Leaving filter and validator null makes UpdateField store the raw Value.
		/// </summary>
		public GcDateAdapterElement(GcDate control)
		{
			theControl = control;
			filter = null;
			validator = null;
		}

		public GcDateAdapterElement(GcDate control, OBVITIX.Forms.Filters.Filter filter, OBVITIX.Validators.FieldValidator validator)
		{
			theControl = control;
			this.filter = filter;
			this.validator = validator;
		}

		public override void UpdateField()
		{
			if (filter != null)
			{
				theValue = filter.FilterValue(theControl.Value);
			}
			else
			{
				theValue = theControl.Value;
			}
		}

		public override void Render()
		{
			theControl.Value = DateUtil.DateValue(theValue);
		}
	}
}
