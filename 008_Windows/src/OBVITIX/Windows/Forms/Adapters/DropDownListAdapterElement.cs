/*
 * Connects a ComboBox to a form field. UpdateField turns the current selection into theValue
 * through the filter. Render selects the first item whose value compares equal to theValue, or
 * clears the selection when there is none. A ValueMember, when one is set, decides whether an
 * item's property or the item itself is the value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using OBVITIX.Validators;
using OBVITIX.Forms.Filters;
using OBVITIX.Forms;
using System.Reflection;

namespace OBVITIX.Windows.Forms.Adapters
{
    public class DropDownListAdapterElement : FormAdapterElement
    {
        private ComboBox theControl;
        /// <summary>
        /// Holds the displayed text from the last UpdateField that found a selection.
        /// </summary>
        private string text;

        public DropDownListAdapterElement()
        {
        }

        public DropDownListAdapterElement(ComboBox control, Filter filter, FieldValidator validator)
        {
            this.theControl = control;
            this.filter = filter;
            this.validator = validator;
        }

        public override void UpdateField()
        {
            // With nothing selected the field becomes null, and the filter is not called.
            if (theControl.SelectedIndex < 0)
            { 
                theValue = null;
            }
            else
            {
                // An empty ValueMember means the whole selected item is filtered; otherwise only
                // its bound SelectedValue is.
                theValue = filter.FilterValue(theControl.ValueMember == "" ? theControl.SelectedItem : theControl.SelectedValue);
                text = theControl.Text;
            }
        }
   
        public override void Render()
        {
            if (theValue == null)
            {
                theControl.SelectedIndex = -1;
            }
            else
            {
                theControl.SelectedIndex = find(theValue);
            }
        }

        /// <summary>
        /// Returns the index of the first item whose value compares equal to v, or -1 if none does.
        /// The ValueMember property is looked up on the first item's type only and reused for the
        /// rest, so all items are expected to share that type. When the type has no such property,
        /// each item is compared as a whole.
        /// </summary>
        private int find(object v)
        {
            Type type = null;
            PropertyInfo pi = null;
            System.Collections.IEnumerator ie = theControl.Items.GetEnumerator();
            int i = 0;
            int foundIndex = -1;

            while (ie.MoveNext())
            {
                if (type == null)
                {
                    type = ie.Current.GetType();
                    pi = type.GetProperty(theControl.ValueMember);
                }
                object val = pi == null ? ie.Current : pi.GetValue(ie.Current, null);

                // Comparer.Default compares through IComparable, so theValue should have the same
                // type as the item values.
                if (System.Collections.Comparer.Default.Compare(v, val) == 0)
                {
                    foundIndex = i;
                    break;
                }

                i++;
            }

            return foundIndex;
        }
    }
}
