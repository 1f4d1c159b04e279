/*
 * Maps a GcComboBox selection to a key value. UpdateField stores the key column of the selected
 * item, and Render searches the items for that key to reselect it, matching keys by their ToString
 * forms.
 */
namespace OBVITIX.Windows.Forms.Adapters
{
	using System;
	using System.Collections;
	using GrapeCity.Win.Editors;
	using OBVITIX;
	using OBVITIX.Forms;
	using OBVITIX.Util;

	public class GcDropDownListAdapterElement : FormAdapterElement
	{
		private GcComboBox theControl;
		private int textFieldIndex;
		private int keyFieldIndex;

		public GcDropDownListAdapterElement(GcComboBox control)
		{
			theControl = control;
			// Both indexes start at column 0, so the first sub-item serves as key.
			textFieldIndex = 0;
			keyFieldIndex = 0;
		}

		public GcDropDownListAdapterElement(GcComboBox control, int textFieldIndex, int keyFieldIndex)
		{
			theControl = control;
			this.textFieldIndex = textFieldIndex;
			this.keyFieldIndex = keyFieldIndex;
		}

		public override void UpdateField()
		{
			ListItem item = theControl.SelectedItem;
			if (item == null)
			{
				theValue = null;
				return;
			}
			SubItem keyItem = item.SubItems[keyFieldIndex];
			theValue = keyItem.Value;
		}

		public override void Render()
		{
			if (theValue == null)
			{
				theControl.SelectedIndex = -1;
			}
			else
			{
				int foundix = theControl.Items.Find(
					theValue, new ObjectComparer(), 
					0, keyFieldIndex);
				// When no item matches, the previous selection is kept instead of cleared.
				if (foundix >= 0)
					theControl.SelectedIndex = foundix;
			}
		}

		private class ObjectComparer : IComparer
		{
			/// <summary>
			/// Orders null before any object and compares others as text, so the int 5 and the
			/// string "5" count as equal.
			/// </summary>
			public int Compare(Object x, Object y)
			{
				if ((x == null) && (y == null))
					return 0;
				if (x == null)
					return -1;
				if (y == null)
					return 1;
				return x.ToString().CompareTo(y.ToString());
			}
		}
	}
}
