/*
 * Binds a GcNumber editor to the adapter's stored value, filtering the control's Value in
 * UpdateField when a filter is set and converting theValue to decimal? through NumberUtil.Value in
 * Render.
 */
namespace OBVITIX.Windows.Forms.Adapters
{
	using GrapeCity.Win.Editors;
	using OBVITIX.Forms;
	using OBVITIX.Util;

	public class GcNumberAdapterElement : FormAdapterElement
	{
		private GcNumber theControl;

		/// <summary>
		/// Leaving filter and validator null makes UpdateField keep the raw Value.
		/// </summary>
		public GcNumberAdapterElement(GcNumber control)
		{
			theControl = control;
			filter = null;
			validator = null;
		}

		public GcNumberAdapterElement(GcNumber control, OBVITIX.Forms.Filters.Filter filter, OBVITIX.Validators.FieldValidator validator)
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
			theControl.Value = NumberUtil.Value<decimal?>(theValue);
		}
	}
}
