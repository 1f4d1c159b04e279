/*
 * Maps a form field to the position of the checked button in a fixed array of radio buttons.
 * UpdateField stores the index of the first checked button, or -1 when none is checked, after
 * passing it through the filter. Render converts theValue to an int and checks the button at that
 * index. A null filter or validator given to a constructor is replaced with a default one.
 */
using System.Windows.Forms;
using OBVITIX.Validators;
using OBVITIX.Forms.Filters;
using OBVITIX.Util;
using OBVITIX.Forms;

namespace OBVITIX.Windows.Forms.Adapters
{
    public class RadioButtonGroupAdapterElement : FormAdapterElement
    {

        private RadioButton[] radioButtons;

        public RadioButtonGroupAdapterElement()
        {
        }

        public RadioButtonGroupAdapterElement(RadioButton[] radioGroup)
        {
            this.radioButtons = radioGroup;
            this.filter = new DefaultFilter();
            this.validator = new DefaultValidator();
        }

        public RadioButtonGroupAdapterElement(RadioButton[] radioGroup, Filter filter, FieldValidator validator)
        {
            this.radioButtons = radioGroup;
            if (filter != null)
            {
                this.filter = filter;
            }
            else
            {
                this.filter = new DefaultFilter();
            }
            if (validator != null)
            {
                this.validator = validator;
            }
            else
            {
                this.validator = new DefaultValidator();
            }
        }

        public override void UpdateField()
        {
            // Example: with buttons A, B and C where B is checked, the loop stops at 1; with none
            // checked the value stays -1.
            int value = -1;

            for (int i = 0; i < radioButtons.Length; i++)
            {
                if (radioButtons[i].Checked)
                {
                    value = i;
                    break;
                }
            }
            theValue = filter.FilterValue(value);
        }

        public override void Render()
        {
            int value = NumberUtil.Value<int>(theValue);
            // An index outside the array, such as -1, leaves every button as it is, so an earlier
            // check stays visible.
            if (value >= 0 && value < radioButtons.Length)
            {
                radioButtons[value].Checked = true;
            }
        }
    }
}
