/*
 * Binds a TextBox to a form field. UpdateField stores the filtered text. Render writes theValue
 * back, formatted with outputFormat when the field is valid and as a plain string when it is not,
 * so invalid input is shown unformatted. Turning FilterOnBlur on hooks the box's Leave event,
 * which filters and reformats the text when focus leaves.
 */
using System;
using System.Windows.Forms;
using OBVITIX.Validators;
using OBVITIX.Forms.Filters;
using OBVITIX.Forms;
using OBVITIX.Util;

namespace OBVITIX.Windows.Forms.Adapters
{
    public class TextBoxAdapterElement : FormAdapterElement
    {
        private TextBox theControl;
        /// <summary>
        /// A .NET format specifier placed into "{0:...}". An empty string means a plain StringUtil
        /// conversion.
        /// </summary>
        private string outputFormat;

        public TextBoxAdapterElement()
        {
        }

        public TextBoxAdapterElement(TextBox control, Filter filter, FieldValidator validator)
        {
            this.theControl = control;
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
            this.outputFormat = "";
        }

        public TextBoxAdapterElement(TextBox control, Filter filter, FieldValidator validator, string format)
        {
            this.theControl = control;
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
            this.outputFormat = format;
        }

        public override void UpdateField()
        {
            theValue = filter.FilterValue(theControl.Text);
        }

        public override void Render()
        {
            // isValid comes from the base element; the formatting applies only to values that
            // passed validation.
            if (isValid)
            {
                theControl.Text = formatValue(theValue);
            }
            else
            {
                theControl.Text = StringUtil.StringValue(theValue);
            }
        }


        private string formatValue(object value)
        {
            string str = "";

            if(outputFormat == "")
                str = StringUtil.StringValue(value);
            else
            {
                // Example: the format N0 makes the pattern {0:N0}, which turns 1234 into 1,234
                // under an English culture.
                string format = "{0:" + outputFormat + "}";
                str = string.Format(format, value);
            }
            return str;
        }

        public override bool FilterOnBlur
        {
            get
            {
                return base.FilterOnBlur;
            }
            set
            {
                base.FilterOnBlur = value;
                // A subscription is added on each assignment that leaves the flag true; assigning
                // false does not remove an earlier one.
                if (filterOnBlur)
                    theControl.Leave += new EventHandler(blurHandler);
            }
        }


        /// <summary>
        /// Changes only the displayed text; theValue is updated at the next UpdateField.
        /// </summary>
        protected void blurHandler(object sender, EventArgs e)
        {
            theControl.Text = formatValue(filter.FilterValue(theControl.Text));
        }
    }
}
