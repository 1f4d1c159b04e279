/*
 * Computes a file's checksum with the algorithm picked by radio button and compares it against a
 * value the user pastes in. Calculate copies the path into GlobalClass and starts the background
 * worker. bg_DoWork reads that path, hashes the file on a worker thread and stores lowercase hex
 * in GlobalClass.GlobalHash. bg_RunWorkerCompleted then copies the hash into SumField on the UI
 * thread. Compare reads SumField and CompareField directly, so it only works after a calculation
 * has finished.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using System.ComponentModel;

namespace GarratiaWinForms
{

    /// <summary>
    /// Signature used by ChangeStatus to run PrintText on the label's owning thread through
    /// Control.Invoke.
    /// </summary>
    public delegate void Status(string msg);

    public class MainForm : Form
    {
        private System.Windows.Forms.TextBox FilePathField;
        private System.Windows.Forms.Button openButton;
        /// <summary>
        /// Read-only, and filled only from GlobalHash when the worker completes;
        /// compareButton_Click treats empty text here as "nothing calculated yet".
        /// </summary>
        private System.Windows.Forms.RichTextBox SumField;
        private System.Windows.Forms.RichTextBox CompareField;
        /// <summary>
        /// Runs bg_DoWork off the UI thread; calling RunWorkerAsync again while it is busy throws
        /// InvalidOperationException.
        /// </summary>
        private BackgroundWorker bg;
        private System.Windows.Forms.Button calcButton;
        private System.Windows.Forms.Button compareButton;
        private System.Windows.Forms.RadioButton MD5radio;
        private System.Windows.Forms.RadioButton SHA1radio;
        private System.Windows.Forms.RadioButton SHA256radio;
        private System.Windows.Forms.RadioButton SHA384radio;
        private System.Windows.Forms.RadioButton SHA512radio;
        private System.Windows.Forms.Label statusLabel;
        private System.ComponentModel.IContainer components = null;

        public MainForm()
        {
            // The first element is the program's own path, which never matches a switch.
            string[] args = Environment.GetCommandLineArgs();
            string hackerSwitch = "/h4x0r";
            string godModeSwitch = "/godmode";
            string iddqdSwitch = "/iddqd";
            foreach(var arg in args)
            {
                // Lowercasing lets "/IDDQD" match too; each matching argument shows its own
                // message box, and startup then continues normally.
                string lowerCase = arg.ToLower();
                if (lowerCase == hackerSwitch || lowerCase == godModeSwitch || lowerCase == iddqdSwitch)
                {
                    MessageBox.Show("GarraTia thanks you for your ev0hl h4x0r attempt. \n\n\"A strange game. The only winning move is not to play. How about a nice game of chess?\"", "The Aliens Faked The Moonlanding!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            // Runs after the argument loop, so any message box appears before the form's controls
            // exist.
            InitializeComponent();
        }

        private void calcButton_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty path stops here, before the worker starts, so DoWork never opens an
                // empty file name.
                if (String.IsNullOrEmpty(FilePathField.Text))
                {
                    MessageBox.Show("Error, empty filepath!", "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                else
                {
                    // The worker reads the path from GlobalClass rather than from the text box, so
                    // a typed path overrides one picked with Open.
                    GlobalClass.GlobalPath = FilePathField.Text;
                    // If a run is still in progress this throws InvalidOperationException, which
                    // the first catch below turns into a message.
                    bg.RunWorkerAsync();
                    return;
                }
            }

            catch (InvalidOperationException){ MessageBox.Show("I can only do one thing a time!", "Easy!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation); }
            catch (Exception f) { MessageBox.Show(f.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        private void compareButton_Click(object sender, EventArgs e)
        {
            // Lowercasing makes "AB0C" and "ab0c" equal, but nothing is trimmed, so a trailing
            // space or newline in either field makes the hashes differ.
            string calculatedHash = SumField.Text.ToLower();
            string comparedHash = CompareField.Text.ToLower();
            if (calculatedHash.Length == 0)
            {
                MessageBox.Show("You did not calculate a hash to compare with!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else if (comparedHash.Length == 0)
            {
                MessageBox.Show("You did not entered a value to compare with!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                if (calculatedHash.Equals(comparedHash))
                {
                    MessageBox.Show("The compared hashes are the same", "Same", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show("The compared hashes are different!", "Different", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Called from the worker thread; Invoke blocks until PrintText has run on the thread that
        /// owns statusLabel.
        /// </summary>
        private void ChangeStatus() { this.statusLabel.Invoke(new Status(this.PrintText), "Status: Busy!"); }
        private void PrintText(string text) { statusLabel.Text = text; }

        /// <summary>
        /// Every branch below shows errors in message boxes and does not rethrow, so the worker
        /// always ends normally and RunWorkerCompleted runs next.
        /// </summary>
        private void bg_DoWork(object sender, DoWorkEventArgs e)
        {
            // Clearing first means a failed run leaves null here, so the completion handler does
            // not show the previous file's hash.
            GlobalClass.GlobalHash = null;
            try
            {
                // The file is opened before the status changes, so a missing or locked file jumps
                // to the outer catch and the label never shows Busy.
                FileStream fileStream = File.OpenRead(GlobalClass.GlobalPath);
                ChangeStatus();
                // The radio buttons share one container and MD5 starts checked, so one branch
                // normally runs; branches are tested from MD5 to SHA512.
                if (MD5radio.Checked == true)
                {
                    lock (fileStream)
                    {
                        try
                        {
                            using (fileStream)
                            {
                                MD5 md5 = MD5.Create();
                                Byte[] hash = md5.ComputeHash(fileStream);
                                // BitConverter gives "AB-0C" for the bytes 0xAB, 0x0C; removing
                                // the dashes gives "AB0C", and ToLower below makes it "ab0c".
                                string hex = BitConverter.ToString(hash).Replace("-", string.Empty);
                                // Stored in lowercase, the same case compareButton_Click uses, so
                                // the comparison does not depend on letter case.
                                GlobalClass.GlobalHash = hex.ToLower();
                            }
                        }
                        catch (FileNotFoundException fNF) { MessageBox.Show(fNF.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                        catch (Exception ex) { MessageBox.Show(ex.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                        finally
                        {
                            try { fileStream.Close(); }
                            catch (FileNotFoundException closeEx) { MessageBox.Show(closeEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                        }
                    }
                }
                else if (SHA1radio.Checked == true)
                {
                    lock (fileStream)
                    {
                        try
                        {
                            using (fileStream)
                            {
                                SHA1 sha1 = SHA1.Create();
                                // SHA-1 gives 20 bytes, which becomes 40 hex characters (MD5 gives
                                // 16 bytes, 32 characters).
                                Byte[] hash = sha1.ComputeHash(fileStream);
                                string hex = BitConverter.ToString(hash).Replace("-", string.Empty);
                                GlobalClass.GlobalHash = hex.ToLower();
                            }
                        }
                        catch (FileNotFoundException fNF) { MessageBox.Show(fNF.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                        catch (Exception ex) { MessageBox.Show(ex.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                        finally
                        {
                            try { fileStream.Close(); }
                            catch (FileNotFoundException closeEx) { MessageBox.Show(closeEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                        }
                    }
                }
                else if (SHA256radio.Checked == true)
                {
                    lock (fileStream)
                    {
                        try
                        {
                            using (fileStream)
                            {
                                SHA256 sha256 = SHA256.Create();
                                // SHA-256 gives 32 bytes, which becomes 64 hex characters.
                                Byte[] hash = sha256.ComputeHash(fileStream);
                                string hex = BitConverter.ToString(hash).Replace("-", string.Empty);
                                GlobalClass.GlobalHash = hex.ToLower();
                            }
                        }
                        catch (FileNotFoundException fNF) { MessageBox.Show(fNF.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                        catch (Exception ex) { MessageBox.Show(ex.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                        finally
                        {
                            try { fileStream.Close(); }
                            catch (FileNotFoundException closeEx) { MessageBox.Show(closeEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                        }
                    }
                }
                else if (SHA384radio.Checked == true)
                {
                    lock (fileStream)
                    {
                        try
                        {
                            using (fileStream)
                            {
                                SHA384 sha384 = SHA384.Create();
                                // SHA-384 gives 48 bytes, which becomes 96 hex characters.
                                Byte[] hash = sha384.ComputeHash(fileStream);
                                string hex = BitConverter.ToString(hash).Replace("-", string.Empty);
                                GlobalClass.GlobalHash = hex.ToLower();
                            }
                        }
                        catch (FileNotFoundException fNF) { MessageBox.Show(fNF.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                        catch (Exception ex) { MessageBox.Show(ex.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                        finally
                        {
                            try { fileStream.Close(); }
                            catch (FileNotFoundException closeEx) { MessageBox.Show(closeEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                        }
                    }
                }
                else if (SHA512radio.Checked == true)
                {
                    lock (fileStream)
                    {
                        try
                        {
                            using (fileStream)
                            {
                                SHA512 sha512 = SHA512.Create();
                                // SHA-512 gives 64 bytes, which becomes 128 hex characters.
                                Byte[] hash = sha512.ComputeHash(fileStream);
                                string hex = BitConverter.ToString(hash).Replace("-", string.Empty);
                                GlobalClass.GlobalHash = hex.ToLower();
                            }
                        }
                        catch (FileNotFoundException fNF) { MessageBox.Show(fNF.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                        catch (Exception ex) { MessageBox.Show(ex.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                        finally
                        {
                            try { fileStream.Close(); }
                            catch (FileNotFoundException closeEx) { MessageBox.Show(closeEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Error! No operation selected", "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Ends the whole process with exit code 0 straight from the worker thread, so
                    // RunWorkerCompleted never runs.
                    Environment.Exit(0);
                }
            }
            catch (NullReferenceException nullEx) { MessageBox.Show(nullEx.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that called RunWorkerAsync, here the UI
        /// thread, so controls can be set directly.
        /// </summary>
        private void bg_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e != null)
            {
                // Cancelled is true only if DoWork sets e.Cancel after a CancelAsync call, and
                // this class makes no such call, so the first branch is the one taken.
                if (!e.Cancelled)
                {
                    statusLabel.Text = "Status: Ready!";
                    // After a failed run GlobalHash is null, which leaves SumField empty and makes
                    // Compare report that no hash was calculated.
                    SumField.Text = GlobalClass.GlobalHash;
                }
                else
                {
                    MessageBox.Show("Ended with error: Operation somehow cancelled", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("Ended with error: No arguments", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void bg_ProgressChanged(object sender, ProgressChangedEventArgs e) {}

        private void openButton_Click_1(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = "Select file";
            dialog.Multiselect = false;
            // The text before the bar is the label the dialog shows, and "*.*" after it is the
            // pattern, so every file is listed.
            dialog.Filter = "All Files | *.*";
            dialog.DefaultExt = "*.*";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // The path is set here and again from FilePathField when Calculate is clicked, so
                // both routes lead to the same worker input.
                GlobalClass.GlobalPath = dialog.FileName;
                FilePathField.Text = dialog.FileName;
                // Clears the old sum so it is not compared as if it belonged to the newly chosen
                // file.
                SumField.Text = "";
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only managed components are disposed here; base.Dispose still runs in every case so
            // the form's own handle is released.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Creates the controls, connects the button Click handlers and the three worker events,
        /// and checks MD5 by default; the five radio buttons sit directly on the form, so they form
        /// one exclusive group.
        /// </summary>
        private void InitializeComponent()
        {
            this.FilePathField = new System.Windows.Forms.TextBox();
            this.openButton = new System.Windows.Forms.Button();
            this.SumField = new System.Windows.Forms.RichTextBox();
            this.CompareField = new System.Windows.Forms.RichTextBox();
            this.bg = new System.ComponentModel.BackgroundWorker();
            this.calcButton = new System.Windows.Forms.Button();
            this.compareButton = new System.Windows.Forms.Button();
            this.MD5radio = new System.Windows.Forms.RadioButton();
            this.SHA1radio = new System.Windows.Forms.RadioButton();
            this.SHA256radio = new System.Windows.Forms.RadioButton();
            this.SHA384radio = new System.Windows.Forms.RadioButton();
            this.SHA512radio = new System.Windows.Forms.RadioButton();
            this.statusLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // FilePathField
            //
            this.FilePathField.Location = new System.Drawing.Point(7, 12);
            this.FilePathField.Name = "FilePathField";
            this.FilePathField.Size = new System.Drawing.Size(584, 20);
            this.FilePathField.TabIndex = 0;
            //
            // openButton
            //
            this.openButton.Location = new System.Drawing.Point(597, 9);
            this.openButton.Name = "openButton";
            this.openButton.Size = new System.Drawing.Size(75, 24);
            this.openButton.TabIndex = 1;
            this.openButton.Text = "Open";
            this.openButton.UseVisualStyleBackColor = true;
            this.openButton.Click += new System.EventHandler(this.openButton_Click_1);
            //
            // SumField
            //
            this.SumField.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.None)));
            this.SumField.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(242)))), ((int)(((byte)(242)))));
            this.SumField.Location = new System.Drawing.Point(78, 37);
            this.SumField.Name = "SumField";
            this.SumField.ReadOnly = true;
            this.SumField.Size = new System.Drawing.Size(251, 109);
            this.SumField.TabIndex = 6;
            this.SumField.Text = "";
            //
            // CompareField
            //
            this.CompareField.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.None)));
            this.CompareField.Location = new System.Drawing.Point(340, 37);
            this.CompareField.Name = "CompareField";
            this.CompareField.Size = new System.Drawing.Size(251, 109);
            this.CompareField.TabIndex = 7;
            this.CompareField.Text = "";
            //
            // bg
            //
            this.bg.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bg_DoWork);
            this.bg.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bg_ProgressChanged);
            this.bg.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bg_RunWorkerCompleted);
            //
            // calcButton
            //
            this.calcButton.Location = new System.Drawing.Point(597, 38);
            this.calcButton.Name = "calcButton";
            this.calcButton.Size = new System.Drawing.Size(75, 23);
            this.calcButton.TabIndex = 8;
            this.calcButton.Text = "Calculate";
            this.calcButton.UseVisualStyleBackColor = true;
            this.calcButton.Click += new System.EventHandler(this.calcButton_Click);
            //
            // compareButton
            //
            this.compareButton.Location = new System.Drawing.Point(597, 67);
            this.compareButton.Name = "compareButton";
            this.compareButton.Size = new System.Drawing.Size(75, 23);
            this.compareButton.TabIndex = 9;
            this.compareButton.Text = "Compare";
            this.compareButton.UseVisualStyleBackColor = true;
            this.compareButton.Click += new System.EventHandler(this.compareButton_Click);
            //
            // MD5radio
            //
            this.MD5radio.AutoSize = true;
            this.MD5radio.Checked = true;
            this.MD5radio.Location = new System.Drawing.Point(7, 38);
            this.MD5radio.Name = "MD5radio";
            this.MD5radio.Size = new System.Drawing.Size(48, 17);
            this.MD5radio.TabIndex = 10;
            this.MD5radio.TabStop = true;
            this.MD5radio.Text = "MD5";
            this.MD5radio.UseVisualStyleBackColor = true;
            //
            // SHA1radio
            //
            this.SHA1radio.AutoSize = true;
            this.SHA1radio.Location = new System.Drawing.Point(7, 61);
            this.SHA1radio.Name = "SHA1radio";
            this.SHA1radio.Size = new System.Drawing.Size(53, 17);
            this.SHA1radio.TabIndex = 11;
            this.SHA1radio.Text = "SHA1";
            this.SHA1radio.UseVisualStyleBackColor = true;
            //
            // SHA256radio
            //
            this.SHA256radio.AutoSize = true;
            this.SHA256radio.Location = new System.Drawing.Point(7, 84);
            this.SHA256radio.Name = "SHA256radio";
            this.SHA256radio.Size = new System.Drawing.Size(65, 17);
            this.SHA256radio.TabIndex = 12;
            this.SHA256radio.Text = "SHA256";
            this.SHA256radio.UseVisualStyleBackColor = true;
            //
            // SHA384radio
            //
            this.SHA384radio.AutoSize = true;
            this.SHA384radio.Location = new System.Drawing.Point(7, 106);
            this.SHA384radio.Name = "SHA384radio";
            this.SHA384radio.Size = new System.Drawing.Size(65, 17);
            this.SHA384radio.TabIndex = 13;
            this.SHA384radio.Text = "SHA384";
            this.SHA384radio.UseVisualStyleBackColor = true;
            //
            // SHA512radio
            //
            this.SHA512radio.AutoSize = true;
            this.SHA512radio.Location = new System.Drawing.Point(7, 129);
            this.SHA512radio.Name = "SHA512radio";
            this.SHA512radio.Size = new System.Drawing.Size(65, 17);
            this.SHA512radio.TabIndex = 14;
            this.SHA512radio.Text = "SHA512";
            this.SHA512radio.UseVisualStyleBackColor = true;
            //
            // statusLabel
            //
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new System.Drawing.Point(598, 108);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(74, 13);
            this.statusLabel.TabIndex = 15;
            this.statusLabel.Text = "Status: Ready";
            //
            // MainForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(678, 154);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.SHA512radio);
            this.Controls.Add(this.SHA384radio);
            this.Controls.Add(this.SHA256radio);
            this.Controls.Add(this.SHA1radio);
            this.Controls.Add(this.MD5radio);
            this.Controls.Add(this.compareButton);
            this.Controls.Add(this.calcButton);
            this.Controls.Add(this.CompareField);
            this.Controls.Add(this.SumField);
            this.Controls.Add(this.openButton);
            this.Controls.Add(this.FilePathField);
            this.Name = "MainForm";
            this.Text = "Checksum for Windows";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
