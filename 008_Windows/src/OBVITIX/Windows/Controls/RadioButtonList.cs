/*
 * Shows one radio button for each item of an Enumerations data source inside a docked flow panel,
 * and reads or writes the single chosen item id. Refresh rebuilds the buttons from DataSource, and
 * each button starts checked according to its item's IsDefault. On any rebuild after the first,
 * the id that was chosen before is selected again. Each button keeps its item in Tag, which
 * getValue and setValue use to map between buttons and ids. ItemHeight and ItemWidth are applied
 * while buttons are built, and FlowDirection only when the control loads.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using OBVITIX.Models;

namespace OBVITIX.Windows.Controls
{
    public class RadioButtonList : UserControl
    {
        /// <summary>
        /// Anything assigned to DataSource that is not an Enumerations is stored as null, which
        /// builds no buttons.
        /// </summary>
        private OBVITIX.Models.Enumerations _baseList;
        private int _itemHeight;
        private int _itemWidth;
        private FlowDirection _flowDirection;

        public int ItemHeight
        {
            get { return _itemHeight; }
            set { _itemHeight = value; }
        }

        public int ItemWidth
        {
            get { return _itemWidth; }
            set { _itemWidth = value; }
        }

        public FlowDirection FlowDirection
        {
            get { return _flowDirection; }
            set { _flowDirection = value; }
        }

        private IContainer components = null;
        private FlowLayoutPanel container;

        public RadioButtonList()
        {
            InitializeComponent();
        }

        public Object DataSource
        {
            get { return _baseList; }
            set { _baseList = value as Enumerations; }
        }

        /// <summary>
        /// The panel takes FlowDirection only here, so a change after loading has no effect.
        /// </summary>
        private void RadioButtonList_Load(object sender, EventArgs e)
        {
            container.FlowDirection = _flowDirection;
        }

        public override void Refresh()
        {
            // Mono はモーダルダイアログを開くときに Refresh() を呼ぶため、作成済みの項目ではチェックされた値を保つ
            bool built = container.Controls.Count > 0;
            // The chosen id has to be captured before InitializeControls clears the panel.
            Object value = getValue();
            InitializeControls();
            // Restores the earlier choice only on rebuilds; if nothing was chosen, the null value
            // unchecks the defaults that InitializeControls set.
            if (built) setValue(value);
        }

        /// <summary>
        /// Walks the buttons in order, unchecking each until one whose item id matches; that button
        /// is checked and the loop stops. Buttons in one panel uncheck each other when one is
        /// checked, so the later buttons are cleared too. If no id matches, every button ends
        /// unchecked.
        /// </summary>
        public void setValue(Object value)
        {
            foreach (Control c in container.Controls)
            {
                RadioButton rb = c as RadioButton;
                IEnumerationItem item = rb.Tag as IEnumerationItem;
                rb.Checked = false;
                if (item.idEqualsTo(value))
                {
                    rb.Checked = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the Id of the first checked button, or null when none is checked or the list is
        /// empty.
        /// </summary>
        public Object getValue()
        {
            Object value = null;

            foreach (Control c in container.Controls)
            {
                RadioButton rb = c as RadioButton;

                if (rb.Checked)
                {
                    IEnumerationItem item = rb.Tag as IEnumerationItem;
                    value = item.Id;
                    break;
                }
            }
            return value;
        }

        private void InitializeControls()
        {
            container.Controls.Clear();

            if (_baseList == null)
                return;

            foreach (Object o in _baseList)
            {
                IEnumerationItem item = o as IEnumerationItem;

                // Skipped elements get no button, so button positions need not match list
                // positions.
                if (item == null)
                    continue;

                RadioButton radioButton = new RadioButton();
                radioButton.Text = item.Name;
                radioButton.Checked = item.IsDefault;
                radioButton.Tag = item;

                if (_itemHeight > 0)
                {
                    radioButton.Height = _itemHeight;
                }
                if (_itemWidth > 0)
                {
                    radioButton.Width = _itemWidth;
                }

                container.Controls.Add(radioButton);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.container = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // container
            // 
            this.container.Dock = System.Windows.Forms.DockStyle.Fill;
            this.container.Location = new System.Drawing.Point(0, 0);
            this.container.Name = "container";
            this.container.Size = new System.Drawing.Size(266, 136);
            this.container.TabIndex = 0;
            // 
            // RadioButtonList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.container);
            this.Name = "RadioButtonList";
            this.Size = new System.Drawing.Size(266, 136);
            this.Load += new System.EventHandler(this.RadioButtonList_Load);
            this.ResumeLayout(false);
        }
    }
}
