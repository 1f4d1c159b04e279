// Stands in for GrapeCity.Win.Editors.GcTextBox of InputMan (commercial, not served here): a text box.
using System.Windows.Forms;

namespace GrapeCity.Win.Editors
{
    public class GcTextBox : TextBox
    {
    }
}
