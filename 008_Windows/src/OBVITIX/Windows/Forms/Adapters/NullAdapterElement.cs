/*
 * Form element whose UpdateField and Render do nothing, for fields with no control behind them.
 */
using System.Windows.Forms;
using OBVITIX.Validators;
using OBVITIX.Forms.Filters;
using OBVITIX.Util;
using OBVITIX.Forms;



namespace OBVITIX.Windows.Forms.Adapters
{
    public class NullAdapterElement : FormAdapterElement
    {
        public override void UpdateField()
        {
        }

        public override void Render()
        {
        }
    }
}
