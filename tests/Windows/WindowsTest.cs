/*
 * Tests two window helpers. WindowDragger must move a borderless form by the distance the mouse
 * travels over a handle control. The default application error handler must show a dialog
 * containing the exception message. Raise calls a control's protected mouse handlers through
 * reflection with a left-button event at the given point.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using OBVITIX.Windows;
using OBVITIX.Windows.ErrorHandler;
using Xunit;

namespace Tests.Windows
{
    public class WindowsTest
    {
        private static void Raise(Control c, string method, int x, int y)
        {
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        [Fact]
        public void F3_WindowDraggerMovesABorderlessForm()
        {
            UiThread.Run(() =>
            {
                var form = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, Left = 100, Top = 100 };
                var handle = new Label { Text = "drag me" };
                form.Controls.Add(handle);
                form.Show();
                // The dragger is not stored; it only has to hook the handle. A press at (10,10)
                // followed by a move to (30,25) gives a shift of 20 by 15, so the form goes from
                // (100,100) to (120,115).
                new WindowDragger(form, handle);
                Raise(handle, "OnMouseDown", 10, 10);
                Raise(handle, "OnMouseMove", 30, 25);
                Assert.Equal(120, form.Left);
                Assert.Equal(115, form.Top);
                form.Close();
            });
        }

        [Fact]
        public void F4_UnhandledExceptionShowsTheErrorDialog()
        {
            UiThread.Run(() =>
            {
                var handler = new DefaultApplicationErrorHandler("WindowsTest");
                ApplicationErrorHandler.SetUp(handler);
                try
                {
                    var form = new Form();
                    form.Show();
                    // The ThreadException event is raised, the dialogs are closed, and their text
                    // is returned for checking.
                    string shown = UiThread.ClosingMessageBoxes(() => Application.OnThreadException(new InvalidOperationException("disk is full")));
                    Assert.Contains("An unexpected error occurred", shown);
                    Assert.Contains("disk is full", shown);
                    form.Close();
                }
                finally
                {
                    // Both handlers are unsubscribed in finally, even after a failed assertion, so
                    // later tests do not send their exceptions through this handler.
                    Application.ThreadException -= handler.Application_ThreadException;
                    AppDomain.CurrentDomain.UnhandledException -= handler.Application_UnhandledException;
                }
            });
        }
    }
}
