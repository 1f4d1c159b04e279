/*
 * Window for browsing and editing a tree through an AbstractTreeViewAdapter. Initialize must run
 * before the form is used, because it passes the tree view to the adapter, sets the title, adds
 * the adapter's extra menu items and builds the root node. Nodes are rendered by the adapter from
 * the ITreeNode kept in each node's Tag, just before the node expands. The New, Edit, Delete and
 * Refresh commands hand the selected node or the root to the adapter. Selecting a node whose id is
 * 0 disables Edit and Delete.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using OBVITIX.Forms;
using OBVITIX.Windows.Forms.Adapters;

namespace OBVITIX.Windows.Forms
{
    public class TreeViewEditForm : Form
    {
        /// <summary>
        /// Set by Initialize. Every menu and tree handler calls it.
        /// </summary>
        private AbstractTreeViewAdapter adapter;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.ToolStripMenuItem ExitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DeleteNodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem RefreshViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem EditNodeToolStripMenuItem3;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem NewNodeToolStripMenuItem;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem NodeToolStripMenuItem;
        private System.ComponentModel.IContainer components = null;

        public TreeViewEditForm()
        {
            InitializeComponent();
        }

        public void Initialize(AbstractTreeViewAdapter adapter)
        {
            this.adapter = adapter;
            adapter.Initialize(treeView1);

            this.Text = adapter.GetTitle();

            List<ToolStripMenuItem> items = adapter.GetExtendMenu();
            // The items are inserted at index 0 in reverse order so that they appear at the top in
            // list order, above a separator. Example: for [A, B] the separator goes in first, then
            // B, then A, which gives A, B, separator, New, and so on.
            if (items.Count > 0)
            {
                NodeToolStripMenuItem.DropDown.Items.Insert(0, new ToolStripSeparator());

                for(int i = items.Count - 1; i >= 0; i--)
                {
                    NodeToolStripMenuItem.DropDown.Items.Insert(0, items[i]);
                }
            }

            // The root starts as a blank node that RenderNode fills from GetRoot. Expanding it
            // then raises BeforeExpand, which renders it again from its Tag.
            treeView1.Nodes.Clear();
            treeView1.Nodes.Add("");
            adapter.RenderNode(treeView1.Nodes[0], this.adapter.GetRoot());
            treeView1.Nodes[0].Expand(); 
        }

        /// <summary>
        /// Rendering happens each time a node is about to open. A node without ITreeNode data in
        /// its Tag is left unchanged.
        /// </summary>
        private void treeView1_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            TreeNode node = e.Node;
            Models.ITreeNode nodeData = node.Tag as Models.ITreeNode;
            
            if (nodeData != null)
            {
                adapter.RenderNode(node, nodeData);
            }
        }

        private void ExitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Renders only the root again from fresh root data.
        /// </summary>
        private void RefreshViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            adapter.RenderNode(treeView1.Nodes[0], adapter.GetRoot());
        }

        private void DeleteNodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // SelectedNode is null when nothing is selected, and it is passed on as it is.
            adapter.DeleteNode(treeView1.SelectedNode);
        }

        private void EditNodeToolStripMenuItem3_Click(object sender, EventArgs e)
        {
            adapter.EditNode(treeView1.SelectedNode);
        }

        private void NewNodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            adapter.NewNode(treeView1.SelectedNode);
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode node = e.Node;
            Models.ITreeNode nodeData = node.Tag as Models.ITreeNode;

            if (nodeData != null)
            {
                // Menu states change only for nodes that carry ITreeNode data; for other nodes the
                // previous states remain. New stays enabled in both cases.
                if (nodeData.id == 0)
                {
                    DeleteNodeToolStripMenuItem.Enabled = false;
                    EditNodeToolStripMenuItem3.Enabled = false;
                }
                else
                {
                    DeleteNodeToolStripMenuItem.Enabled = true;
                    EditNodeToolStripMenuItem3.Enabled = true;
                }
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

        /// <summary>
        /// The Node menu's drop-down is contextMenuStrip1, which is also the tree's context menu,
        /// so the same commands appear in the menu bar and on right-click.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.ExitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DeleteNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RefreshViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.EditNodeToolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.NewNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.NodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(146, 6);
            // 
            // treeView1
            // 
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.HideSelection = false;
            this.treeView1.LabelEdit = true;
            this.treeView1.Location = new System.Drawing.Point(0, 24);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(348, 312);
            this.treeView1.TabIndex = 6;
            this.treeView1.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView1_BeforeExpand);
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.ContextMenuStrip = this.contextMenuStrip1;
            // 
            // ExitToolStripMenuItem
            // 
            this.ExitToolStripMenuItem.Name = "ExitToolStripMenuItem";
            this.ExitToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F4;
            this.ExitToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.ExitToolStripMenuItem.Text = "終了(&X)";
            this.ExitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolStripMenuItem_Click);
            // 
            // DeleteNodeToolStripMenuItem
            // 
            this.DeleteNodeToolStripMenuItem.Name = "DeleteNodeToolStripMenuItem";
            this.DeleteNodeToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D;
            this.DeleteNodeToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.DeleteNodeToolStripMenuItem.Text = "削除(&D)";
            this.DeleteNodeToolStripMenuItem.Click += new System.EventHandler(this.DeleteNodeToolStripMenuItem_Click);
            // 
            // ViewToolStripMenuItem
            // 
            this.ViewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.RefreshViewToolStripMenuItem});
            this.ViewToolStripMenuItem.Name = "ViewToolStripMenuItem";
            this.ViewToolStripMenuItem.Size = new System.Drawing.Size(57, 20);
            this.ViewToolStripMenuItem.Text = "表示(&V)";
            // 
            // RefreshViewToolStripMenuItem
            // 
            this.RefreshViewToolStripMenuItem.Name = "RefreshViewToolStripMenuItem";
            this.RefreshViewToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.RefreshViewToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.RefreshViewToolStripMenuItem.Text = "再表示(&R)";
            this.RefreshViewToolStripMenuItem.Click += new System.EventHandler(this.RefreshViewToolStripMenuItem_Click);
            // 
            // EditNodeToolStripMenuItem3
            // 
            this.EditNodeToolStripMenuItem3.Name = "EditNodeToolStripMenuItem3";
            this.EditNodeToolStripMenuItem3.Size = new System.Drawing.Size(149, 22);
            this.EditNodeToolStripMenuItem3.Text = "編集(&E)";
            this.EditNodeToolStripMenuItem3.Click += new System.EventHandler(this.EditNodeToolStripMenuItem3_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // NewNodeToolStripMenuItem
            // 
            this.NewNodeToolStripMenuItem.Name = "NewNodeToolStripMenuItem";
            this.NewNodeToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N;
            this.NewNodeToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.NewNodeToolStripMenuItem.Text = "新規(&W)";
            this.NewNodeToolStripMenuItem.Click += new System.EventHandler(this.NewNodeToolStripMenuItem_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.BackColor = System.Drawing.SystemColors.MenuBar;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.NodeToolStripMenuItem,
            this.ViewToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(348, 24);
            this.menuStrip1.TabIndex = 7;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // NodeToolStripMenuItem
            // 
            this.NodeToolStripMenuItem.DropDown = this.contextMenuStrip1;
            this.NodeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.NewNodeToolStripMenuItem,
            this.EditNodeToolStripMenuItem3,
            this.DeleteNodeToolStripMenuItem,
            this.toolStripMenuItem1,
            this.ExitToolStripMenuItem});
            this.NodeToolStripMenuItem.Name = "NodeToolStripMenuItem";
            this.NodeToolStripMenuItem.Size = new System.Drawing.Size(60, 20);
            this.NodeToolStripMenuItem.Text = "ノード(&N)";
            // 
            // TreeViewEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(348, 336);
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.menuStrip1);
            this.Name = "TreeViewEditForm";
            this.Text = "TreeViewEditForm";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
