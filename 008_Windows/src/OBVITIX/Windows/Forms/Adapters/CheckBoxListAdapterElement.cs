/*
 * Binds a CheckBoxList to a form value, writing it through Util.toObjectArray on render and
 * reading getValues back on update.
 */
using System.Windows.Forms;

namespace OBVITIX.Windows.Forms.Adapters
{
	using OBVITIX.Forms;

	public class CheckBoxListAdapterElement : FormAdapterElement
	{

		private Controls.CheckBoxList theControl;

		public CheckBoxListAdapterElement(Controls.CheckBoxList control)
		{
			theControl = control;
		}
		
		public override void Render()
		{
			theControl.setValues(OBVITIX.Util.Util.toObjectArray(theValue));
		}
		
		public override void UpdateField()
		{
			theValue = theControl.getValues();
		}
		
		/// <summary>
		/// Always accepts; no validator is consulted.
		/// </summary>
		public override bool Validate()
		{
			return true;
		}
	}
}
