// Stands in for GrapeCity.Win.Editors.ListItem, SubItem and their collections of InputMan (commercial, not served here):
// a row of a GcComboBox, its columns, and the list of rows that finds a row by the value in one column.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace GrapeCity.Win.Editors
{
    public class SubItem
    {
        public SubItem()
        {
        }

        public SubItem(object value)
        {
            Value = value;
        }

        public object Value { get; set; }

        public override string ToString()
        {
            return Value == null ? "" : Value.ToString();
        }
    }

    public class SubItemCollection : Collection<SubItem>
    {
    }

    public class ListItem
    {
        private SubItemCollection subItems = new SubItemCollection();

        public ListItem(params object[] values)
        {
            foreach (object value in values)
                subItems.Add(new SubItem(value));
        }

        public SubItemCollection SubItems
        {
            get { return subItems; }
        }

        /// <summary>The columns as the drop-down shows them.</summary>
        public override string ToString()
        {
            string[] texts = new string[subItems.Count];
            for (int i = 0; i < texts.Length; i++)
                texts[i] = subItems[i].ToString();
            return string.Join("  ", texts);
        }
    }

    public class ListItemCollection : Collection<ListItem>
    {
        private ComboBox.ObjectCollection shown;

        internal ListItemCollection(ComboBox.ObjectCollection shown)
        {
            this.shown = shown;
        }

        /// <summary>Index of the first row from startIndex whose column subItemIndex the comparer finds equal to value; -1 if none.</summary>
        public int Find(object value, IComparer comparer, int startIndex, int subItemIndex)
        {
            for (int i = startIndex; i < Count; i++)
            {
                if (comparer.Compare(value, this[i].SubItems[subItemIndex].Value) == 0)
                    return i;
            }
            return -1;
        }

        protected override void InsertItem(int index, ListItem item)
        {
            base.InsertItem(index, item);
            shown.Insert(index, item);
        }

        protected override void SetItem(int index, ListItem item)
        {
            base.SetItem(index, item);
            shown[index] = item;
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            shown.RemoveAt(index);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            shown.Clear();
        }
    }
}
