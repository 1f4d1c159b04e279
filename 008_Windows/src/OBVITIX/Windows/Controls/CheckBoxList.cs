/*
 * Shows one check box for each item of an Enumerations data source inside a docked flow panel, and
 * reads or writes the checked boxes as a collection of item ids. Refresh rebuilds the boxes from
 * DataSource, and each box starts checked according to its item's IsDefault. On any rebuild after
 * the first, the ids that were checked before are put back in place of those defaults. Each box
 * keeps its item in Tag, which getValues and setValues use to map between boxes and ids.
 * ItemHeight and ItemWidth are read only while boxes are built, and FlowDirection only when the
 * control loads, so they must be set before then.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using OBVITIX.Models;

namespace OBVITIX.Windows.Controls
{

    public class CheckBoxList : UserControl
    {
        private FlowLayoutPanel container;
        /// <summary>
        /// Items to show. DataSource stores anything that is not an Enumerations as null, and the
        /// next build then leaves the panel empty.
        /// </summary>
        private OBVITIX.Models.Enumerations _baseList;
        /// <summary>
        /// A value of zero or less keeps each CheckBox at its default height; ItemWidth follows the
        /// same rule for width.
        /// </summary>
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

        public CheckBoxList()
        {
            InitializeComponent();
        }

        public Object DataSource
        {
            get { return _baseList; }
            set { _baseList = value as Enumerations; }
        }

        /// <summary>
        /// Copies FlowDirection onto the panel once, at load time; later changes to the property do
        /// not reach the panel.
        /// </summary>
        private void CheckBoxList_Load(object sender, EventArgs e)
        {
            container.FlowDirection = _flowDirection;
        }

        public override void Refresh()
        {
            // Mono はモーダルダイアログを開くときに Refresh() を呼ぶため、作成済みの項目ではチェックされた値を保つ
            bool built = container.Controls.Count > 0;
            // The checked ids must be read before InitializeControls clears the panel, or they
            // would be lost.
            System.Collections.IEnumerable values = getValues();
            InitializeControls();
            // On the first build there is nothing to restore, so the IsDefault states stay.
            // Example: items A and B, with B as default and the user having checked only A; after
            // a rebuild A is checked and B is not.
            if (built) setValues(values);
        }

        /// <summary>
        /// Unchecks every box, then checks each box whose item id matches any of the values through
        /// idEqualsTo. The inner search stops at the first match, so duplicate values change
        /// nothing, and null values leave every box unchecked.
        /// </summary>
        public void setValues(System.Collections.IEnumerable values)
        {
            foreach (Control c in container.Controls)
            {
                CheckBox cb = c as CheckBox;
                IEnumerationItem item = cb.Tag as IEnumerationItem;
                cb.Checked = false;
                if (values != null)
                {
                    foreach (Object value in values)
                    {
                        if (item.idEqualsTo(value))
                        {
                            cb.Checked = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Id of each checked box in panel order as an array, which is empty when
        /// nothing is checked.
        /// </summary>
        public System.Collections.IEnumerable getValues()
        {
            List<Object> values = new List<Object>();

            foreach (Control c in container.Controls)
            {
                CheckBox cb = c as CheckBox;

                if (cb.Checked)
                {
                    IEnumerationItem item = cb.Tag as IEnumerationItem;
                    values.Add(item.Id);
                }
            }
            return values.ToArray();
        }

        private void InitializeControls()
        {
            container.Controls.Clear();

            if (_baseList == null)
                return;

            foreach (Object o in _baseList)
            {
                IEnumerationItem item = o as IEnumerationItem;

                // Elements that are not IEnumerationItem get no box, so the panel can hold fewer
                // boxes than the list has elements.
                if (item == null)
                    continue;

                CheckBox checkBox = new CheckBox();
                checkBox.Text = item.Name;
                checkBox.Checked = item.IsDefault;
                checkBox.Tag = item;

                if (_itemHeight > 0)
                {
                    checkBox.Height = _itemHeight;
                }
                if (_itemWidth > 0)
                {
                    checkBox.Width = _itemWidth;
                }

                container.Controls.Add(checkBox);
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
            this.container.Size = new System.Drawing.Size(353, 117);
            this.container.TabIndex = 0;
            // 
            // CheckBoxList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.container);
            this.Name = "CheckBoxList";
            this.Size = new System.Drawing.Size(353, 117);
            this.Load += new System.EventHandler(this.CheckBoxList_Load);
            this.ResumeLayout(false);
        }
    }
}
