/*
 * Passes a RadioButtonList's chosen item id straight to and from the field, without a filter.
 */
using System.Windows.Forms;
using OBVITIX.Forms;
using OBVITIX.Validators;
using OBVITIX.Windows.Controls;

namespace OBVITIX.Windows.Forms.Adapters
{
    public class RadioButtonListAdapterElement : FormAdapterElement
    {
        private RadioButtonList theControl;

        public RadioButtonListAdapterElement(RadioButtonList control)
        {
            this.theControl = control;
        }

        public override void Render()
        {
            theControl.setValue(theValue);
        }

        public override void UpdateField()
        {
            theValue = theControl.getValue();
        }

        /// <summary>
        /// Returns true for every value, so no validator is needed.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }
    }
}
