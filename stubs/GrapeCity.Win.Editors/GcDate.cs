// Stands in for GrapeCity.Win.Editors.GcDate of InputMan (commercial, not served here):
// a date picker whose Value is null while its check box is cleared.
using System;
using System.Windows.Forms;

namespace GrapeCity.Win.Editors
{
    public class GcDate : DateTimePicker
    {
        public GcDate()
        {
            ShowCheckBox = true;
            Format = DateTimePickerFormat.Short;
            Checked = false;
        }

        public new DateTime? Value
        {
            get { return Checked ? (DateTime?)base.Value : null; }
            set
            {
                if (value.HasValue)
                    base.Value = value.Value;
                Checked = value.HasValue;
            }
        }
    }
}
