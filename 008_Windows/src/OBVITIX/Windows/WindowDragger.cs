/*
 * Moves a target control while the left mouse button drags over any of its handle controls.
 * MouseDown records the grab point in the handle's coordinates. Each MouseMove with the left
 * button held shifts the target by the cursor's offset from that point. Example: grabbed at (10,
 * 5) with the cursor now at (14, 5), the target moves 4 pixels right. The grab point stays under
 * the cursor only when the handle moves together with the target.
 */
using System.Windows.Forms;
using System.Drawing;

namespace OBVITIX.Windows
{
    public class WindowDragger
    {
        public WindowDragger(Control target, Control handle)
        {
            this._target = target;
            handle.MouseDown += new MouseEventHandler(this.Handle_MouseDown);
            handle.MouseMove += new MouseEventHandler(this.Handle_MouseMove);
        }

        /// <summary>
        /// Extra handles share the one target and grab point.
        /// </summary>
        public void addHandle(Control handle)
        {
            handle.MouseDown += new MouseEventHandler(this.Handle_MouseDown);
            handle.MouseMove += new MouseEventHandler(this.Handle_MouseMove);
        }

        private void Handle_MouseDown(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                mousePoint = new Point(e.X, e.Y);
            }
        }

        private Control _target;
        /// <summary>
        /// The last left-button press position, relative to the handle that received it.
        /// </summary>
        private Point mousePoint;

        private void Handle_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                _target.Left += e.X - mousePoint.X;
                _target.Top += e.Y - mousePoint.Y;
            }
        }
    }
}
