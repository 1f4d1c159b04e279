// Stands in for GrapeCity.Win.Editors.GcNumber of InputMan (commercial, not served here):
// a number box whose Value is the typed decimal, or null when the box is empty or holds no number.
using System.Globalization;
using System.Windows.Forms;

namespace GrapeCity.Win.Editors
{
    public class GcNumber : TextBox
    {
        public GcNumber()
        {
            TextAlign = HorizontalAlignment.Right;
        }

        public decimal? Value
        {
            get
            {
                decimal d;
                if (decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out d))
                    return d;
                return null;
            }
            set { Text = value.HasValue ? value.Value.ToString(CultureInfo.CurrentCulture) : ""; }
        }
    }
}
