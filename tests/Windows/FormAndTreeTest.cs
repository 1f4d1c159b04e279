/*
 * Tests that the auth users form adapter copies a row into text boxes, validates the edits, and
 * writes them back only when they pass. Also tests that the tree edit form lists roles from the
 * acl_roles table and renames, adds and deletes them through its context menu. The tree test
 * clears and reseeds the table, so it changes shared database state. RolesAdapter and Rename let
 * it run without a dialog, applying a preset name whenever an edit view is requested.
 */
using System.Linq;
using System.Windows.Forms;
using OBVITIX.Acl.Models;
using OBVITIX.Auth.Model.FormAdapter;
using OBVITIX.Auth.Model.TableProperty;
using OBVITIX.Auth.Model.TableRow;
using OBVITIX.Database;
using OBVITIX.Forms.Filters;
using OBVITIX.Models;
using OBVITIX.Validators;
using OBVITIX.Windows.Forms;
using OBVITIX.Windows.Forms.Adapters;
using Tests.Support;
using Xunit;
using TreeNode = System.Windows.Forms.TreeNode;

namespace Tests.Windows
{
    /// <summary>
    /// xUnit does not run classes in the same collection in parallel, so tests that touch the
    /// shared database run one at a time.
    /// </summary>
    [Collection("MariaDb")]
    public class FormAndTreeTest
    {
        private class RolesAdapter : AbstractTreeViewAdapter
        {
            public string NewName;
            /// <summary>
            /// Each call returns a new Rename carrying the current NewName, so changing NewName
            /// between menu clicks changes the name the next edit applies.
            /// </summary>
            public override ITreeDataAccess GetDataAccess() { return new AclRolesModel(); }
            public override string GetTitle() { return "roles"; }
            public override System.Collections.Generic.List<ToolStripMenuItem> GetExtendMenu() { return new System.Collections.Generic.List<ToolStripMenuItem>(); }
            public override ITreeNodeEditForm GetEditView() { return new Rename(NewName); }
        }

        /// <summary>
        /// Edit form that never shows a window. Edit writes the stored name into the node and
        /// reports OK, and GetEditData returns that same node.
        /// </summary>
        private class Rename : ITreeNodeEditForm
        {
            private string name;
            private ITreeNode node;
            public Rename(string name) { this.name = name; }
            public DialogResult Edit(ITreeNode nodeData) { node = nodeData; node.name = name; return DialogResult.OK; }
            public ITreeNode GetEditData() { return node; }
        }

        /// <summary>
        /// The boxes are wired by position: LoginId, Name, Password, Description. Each box gets a
        /// string filter of 64, 100, 100 or 500 and a validator from the matching table property,
        /// so callers must pass at least four boxes.
        /// </summary>
        private static AuthUsersFormAdapter UserForm(params TextBox[] boxes)
        {
            var p = new AuthUsersTableProperty();
            var form = new AuthUsersFormAdapter();
            form.LoginId = new TextBoxAdapterElement(boxes[0], new StringFilter(64), FieldValidator.GetInstance(p.LoginId));
            form.Name = new TextBoxAdapterElement(boxes[1], new StringFilter(100), FieldValidator.GetInstance(p.Name));
            form.Password = new TextBoxAdapterElement(boxes[2], new StringFilter(100), FieldValidator.GetInstance(p.Password));
            form.Description = new TextBoxAdapterElement(boxes[3], new StringFilter(500), FieldValidator.GetInstance(p.Description));
            return form;
        }

        [Fact]
        public void F1_AuthUsersFormShowsValidatesAndWritesBack()
        {
            UiThread.Run(() =>
            {
                var boxes = new[] { new TextBox(), new TextBox(), new TextBox(), new TextBox() };
                var form = UserForm(boxes);
                var row = new AuthUsersTableRow { LoginId = "alice", Name = "Alice", Password = "pw", Description = "first" };
                // SetEntity comes before RenderView, which copies the row into the boxes in wiring
                // order.
                form.SetEntity(row);
                form.RenderView();
                Assert.Equal(new[] { "alice", "Alice", "pw", "first" }, boxes.Select(b => b.Text));

                boxes[1].Text = "Alice Smith";
                boxes[3].Text = "";
                // Bind validates and then writes back. An emptied Description is accepted and
                // stored as "", not left as "first".
                form.Bind();
                Assert.True(form.IsValid);
                Assert.Equal("Alice Smith", row.Name);
                Assert.Equal("", row.Description);
            });
        }

        [Fact]
        public void RequiredFieldLeftEmptyIsRefused()
        {
            UiThread.Run(() =>
            {
                var boxes = new[] { new TextBox(), new TextBox(), new TextBox(), new TextBox() };
                var form = UserForm(boxes);
                var row = new AuthUsersTableRow { LoginId = "bob", Name = "Bob", Password = "pw" };
                form.SetEntity(row);
                form.RenderView();
                boxes[0].Text = "";
                // An empty login id fails with one message naming the column, login_id. The row
                // keeps "bob", so refused input is never written.
                form.Bind();
                Assert.False(form.IsValid);
                Assert.Equal(new[] { "[login_id] is required." }, form.Messages);
                Assert.Equal("bob", row.LoginId);
            });
        }

        [Fact]
        public void F2_TreeEditFormShowsRolesAndEditsAddsAndDeletesThroughItsContextMenu()
        {
            MariaDb.Start();
            MariaDb.Execute("DELETE FROM acl_roles");
            // The rows use nested-set bounds: admin (1–4) contains staff (2–3), and guest (5–6) is
            // a second top-level role.
            MariaDb.Execute("INSERT INTO acl_roles (id, name, left_side, right_side, deleted) VALUES (1, 'admin', 1, 4, 0), (2, 'staff', 2, 3, 0), (3, 'guest', 5, 6, 0)");
            UiThread.Run(() =>
            {
                var form = new TreeViewEditForm();
                var adapter = new RolesAdapter { NewName = "visitor" };
                form.Initialize(adapter);
                form.Show();
                TreeView tree = UiThread.Field<TreeView>(form, "treeView1");
                TreeNode root = tree.Nodes[0];
                // Only top-level roles appear under the root, and the test expands admin before
                // reading its child, staff.
                Assert.Equal(new[] { "admin", "guest" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text));
                root.Nodes[0].Expand();
                Assert.Equal("staff", root.Nodes[0].Nodes[0].Text);

                tree.SelectedNode = root.Nodes[1];
                // Editing guest renames it to "visitor" both in row 3 and in the node text.
                tree.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Name == "EditNodeToolStripMenuItem3").PerformClick();
                Assert.Equal("visitor", MariaDb.Scalar("SELECT name FROM acl_roles WHERE id = 3"));
                Assert.Equal("visitor", root.Nodes[1].Text);

                adapter.NewName = "intern";
                tree.SelectedNode = root.Nodes[0];
                // A new node named "intern" is added under admin. Admin's first child is still
                // staff, which is then deleted, leaving only intern.
                tree.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Name == "NewNodeToolStripMenuItem").PerformClick();
                root.Nodes[0].Expand();
                tree.SelectedNode = root.Nodes[0].Nodes[0];
                tree.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Name == "DeleteNodeToolStripMenuItem").PerformClick();
                Assert.Equal(new[] { "intern" }, root.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                // The table ends with staff gone and intern under admin. Top-level roles have
                // nothing after the colon, because string concatenation turns a null parentName
                // into "".
                Assert.Equal(new[] { "admin:", "intern:admin", "visitor:" }, new AclRolesModel().findAll().ConvertAll(r => r.name + ":" + r.parentName));
                form.Close();
            });
        }
    }
}
