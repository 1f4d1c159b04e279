/*
 * Installs a DefaultApplicationErrorHandler titled for the example, then runs MainForm on an STA
 * thread.
 */
using System;
using System.Windows.Forms;
using OBVITIX.Windows.ErrorHandler;

namespace WinFormsExample
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            ApplicationErrorHandler.SetUp(new DefaultApplicationErrorHandler("OBVITIX WinForms example"));
            Application.Run(new MainForm());
        }
    }
}
