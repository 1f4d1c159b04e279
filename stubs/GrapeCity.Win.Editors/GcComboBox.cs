// Stands in for GrapeCity.Win.Editors.GcComboBox of InputMan (commercial, not served here):
// a drop-down list of ListItem rows, each with its columns in SubItems.
using System.Windows.Forms;

namespace GrapeCity.Win.Editors
{
    public class GcComboBox : ComboBox
    {
        private ListItemCollection items;

        public GcComboBox()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            items = new ListItemCollection(base.Items);
        }

        public new ListItemCollection Items
        {
            get { return items; }
        }

        public new ListItem SelectedItem
        {
            get { return base.SelectedItem as ListItem; }
            set { base.SelectedItem = value; }
        }
    }
}
