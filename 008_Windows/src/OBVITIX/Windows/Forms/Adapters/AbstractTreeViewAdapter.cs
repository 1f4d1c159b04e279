/*
 * Binds a WinForms TreeView to tree data supplied by a subclass's data-access object, using each
 * TreeNode's Tag to link a UI node to its ITreeNode. Initialize must run first: it stores the
 * view, fetches the data access and builds an in-memory root with id 0. RenderNode rebuilds one
 * TreeNode's direct children from findChildNodes. NewNode, EditNode and DeleteNode go through the
 * subclass's edit form or the data access, then re-render the affected parent so the tree reflects
 * the stored data.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace OBVITIX.Windows.Forms.Adapters
{
	using OBVITIX.Models;
	using OBVITIX.Database;
	using TreeNode = System.Windows.Forms.TreeNode;

	public abstract class AbstractTreeViewAdapter
	{
		protected ITreeDataAccess dataAccess;
		protected TreeView theView;
		protected ITreeNode root;

		public abstract ITreeDataAccess GetDataAccess();
		public abstract string GetTitle();
		public abstract List<ToolStripMenuItem> GetExtendMenu();
		public abstract ITreeNodeEditForm GetEditView();

		public void Initialize(TreeView view)
		{
			theView = view;
			dataAccess = GetDataAccess();

			// The root is created in memory and not saved here; id 0 is what EditNode and
			// DeleteNode check to refuse changing it.
			root = dataAccess.newNode();
			root.id = 0;
			root.name = GetRootName();
		}

		public void RenderNode(TreeNode node, ITreeNode nodeData)
		{
			// A null nodeData means "render the root", which relies on Initialize having set root.
			if(nodeData == null)
			{
				nodeData = GetRoot();
				node.Tag = nodeData;
				node.Text = nodeData.name;
			}
			else
			{
				node.Tag = nodeData;
				node.Text = nodeData.name;
			}

			List<ITreeNode> nodes = dataAccess.findChildNodes(nodeData);

			// Clearing first keeps repeated renders from duplicating children and removes the
			// empty placeholder added below.
			node.Nodes.Clear();

			foreach(ITreeNode nodeDataNew in nodes)
			{
				// Links the child to its parent in memory so EditNode and DeleteNode can later
				// look the parent up.
				nodeDataNew.parent = nodeData;
				TreeNode newNode = new TreeNode();
				newNode.Text = nodeDataNew.name;
				newNode.Tag = nodeDataNew;
				node.Nodes.Add(newNode);

				if(nodeDataNew.hasChild)
				{
					// A single empty-text child gives the node an expand glyph without loading its
					// children; a later RenderNode on newNode clears and replaces it.
					newNode.Nodes.Add("");
				}
			}
		}

		public void NewNode(TreeNode targetNode)
		{
			ITreeNode node = dataAccess.newNode();
			// If the target's Tag is not an ITreeNode, nothing is created.
			ITreeNode parent = targetNode.Tag as ITreeNode;
			if(parent != null)
			{
				node.parent = parent;
				ITreeNodeEditForm editView = GetEditView();
				DialogResult ret = editView.Edit(node);
				if(ret == DialogResult.OK)
				{
					dataAccess.save(editView.GetEditData());
					// Re-renders the target so the saved child appears under it.
					RenderNode(targetNode, parent);
				}
			}
		}

		public void EditNode(TreeNode targetNode)
		{
			ITreeNode node = targetNode.Tag as ITreeNode;
			if(node != null)
			{
				// Id 0 is the in-memory root, which is never edited.
				if(node.id == 0)
					return;

				ITreeNodeEditForm editView = GetEditView();
				DialogResult ret = editView.Edit(node);
				if(ret == DialogResult.OK)
				{
					dataAccess.save(editView.GetEditData());
					// The parent is reloaded from storage and the target's parent UI node is
					// re-rendered, which refreshes the edited node and its siblings.
					ITreeNode parent = dataAccess.findOne(node.parent);
					RenderNode(targetNode.Parent, parent);
				}
			}
		}

		public void SaveNode(TreeNode targetNode)
		{
			ITreeNode node = targetNode.Tag as ITreeNode;
			if(node == null)
				return;

			dataAccess.save(node);
		}

		public void DeleteNode(TreeNode targetNode)
		{
			ITreeNode node = targetNode.Tag as ITreeNode;

			if(node.id == 0)
				return;
			
			dataAccess.delete(node);
			// A node with no parent sits under the root, so the root data is used for the
			// re-render.
			if(node.parent == null)
			{
				RenderNode(targetNode.Parent, GetRoot());
			}
			else
			{
				ITreeNode parent = dataAccess.findOne(node.parent);
				RenderNode(targetNode.Parent, parent);
			}
		}

		public ITreeNode GetRoot()
		{
			return root;
		}

		public virtual string GetRootName()
		{
			return "root";
		}
	}
}
