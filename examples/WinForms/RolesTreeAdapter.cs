/*
 * Supplies TreeViewEditForm with the acl_roles tree, using AclRolesModel for data, a title, a root
 * name, an empty extra menu and RoleEditForm as the node editor. RoleEditForm shows the node's
 * name in a modal dialog and writes the edited text back only when the dialog closes with OK.
 * GetEditData returns the same node object that was passed to Edit.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using OBVITIX.Acl.Models;
using OBVITIX.Database;
using OBVITIX.Models;
using OBVITIX.Windows.Forms;
using OBVITIX.Windows.Forms.Adapters;

namespace WinFormsExample
{
    /// <summary>The acl_roles tree for TreeViewEditForm.</summary>
    public class RolesTreeAdapter : AbstractTreeViewAdapter
    {
        public override ITreeDataAccess GetDataAccess() { return new AclRolesModel(); }
        public override string GetTitle() { return "acl_roles"; }
        public override List<ToolStripMenuItem> GetExtendMenu() { return new List<ToolStripMenuItem>(); }
        public override ITreeNodeEditForm GetEditView() { return new RoleEditForm(); }
        public override string GetRootName() { return "roles"; }
    }

    /// <summary>Asks for a role's name.</summary>
    public class RoleEditForm : Form, ITreeNodeEditForm
    {
        private TextBox nameBox = new TextBox { Left = 10, Top = 10, Width = 200, Name = "nameBox" };
        private ITreeNode node;

        public RoleEditForm()
        {
            Text = "Role";
            ClientSize = new System.Drawing.Size(300, 45);
            // Setting DialogResult on the button closes the modal dialog with OK, and AcceptButton
            // lets Enter do the same.
            Button ok = new Button { Text = "OK", Left = 220, Top = 8, DialogResult = DialogResult.OK };
            Controls.Add(nameBox);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        public DialogResult Edit(ITreeNode nodeData)
        {
            node = nodeData;
            nameBox.Text = node.name;
            DialogResult result = ShowDialog();
            // Closing any other way leaves node.name unchanged, but the result is still returned
            // to the caller.
            if (result == DialogResult.OK)
                node.name = nameBox.Text;
            return result;
        }

        public ITreeNode GetEditData() { return node; }
    }
}
