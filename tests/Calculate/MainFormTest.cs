/*
 * Drives MainForm on a UI thread: it types a file path, picks a hash radio button, clicks
 * calculate and reads the hex digest, then compares typed sums against it. The file holds abc,
 * whose MD5 and SHA-256 digests are the well-known test vectors.
 */
using System.IO;
using System.Windows.Forms;
using GarratiaWinForms;
using Xunit;

namespace Tests.Calculate
{
    public class MainFormTest
    {
        private static string Hash(MainForm form, string path, string radio)
        {
            UiThread.Field<TextBox>(form, "FilePathField").Text = path;
            UiThread.Field<RadioButton>(form, radio).Checked = true;
            // Clearing the sum first lets the wait below tell the new digest apart from the last
            // one.
            UiThread.Field<RichTextBox>(form, "SumField").Text = "";
            UiThread.Invoke(form, "calcButton_Click");
            UiThread.PumpUntil(() => UiThread.Field<RichTextBox>(form, "SumField").Text.Length > 0);
            return UiThread.Field<RichTextBox>(form, "SumField").Text;
        }

        [Fact]
        public void TypedPathIsHashedWithTheChosenAlgorithm()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "abc");
            UiThread.Run(() =>
            {
                var form = new MainForm();
                form.Show();
                Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Hash(form, file, "MD5radio"));
                Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", Hash(form, file, "SHA256radio"));
                // The upper-case digest still counts as the same, so the comparison ignores case.
                UiThread.Field<RichTextBox>(form, "CompareField").Text = "BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD";
                Assert.Contains("same", UiThread.ClosingMessageBoxes(() => UiThread.Invoke(form, "compareButton_Click")));
                UiThread.Field<RichTextBox>(form, "CompareField").Text = "00";
                Assert.Contains("different", UiThread.ClosingMessageBoxes(() => UiThread.Invoke(form, "compareButton_Click")));
                UiThread.Field<TextBox>(form, "FilePathField").Text = "";
                // An empty path is reported in a message box instead of being hashed.
                Assert.Contains("Error, empty filepath!", UiThread.ClosingMessageBoxes(() => UiThread.Invoke(form, "calcButton_Click")));
                form.Close();
            });
        }
    }
}
