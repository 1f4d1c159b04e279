/*
 * Represents one ACL resource as a node of a nested-set tree. Each row stores left_side and
 * right_side bounds, and a node's descendants are the rows whose left bound falls strictly inside
 * its own. The tree checks use only those stored numbers. The in-memory children list and parent
 * link are kept separately, through appendChild, removeChild and the children setter. Building a
 * path and looking a node up by path are passed to TreeNode, and mapping a DataRow adds the
 * optional parent_name column before the base class reads the table columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using OBVITIX.Models;
using OBVITIX.Acl.Models.Base;
using OBVITIX.Util;

namespace OBVITIX.Acl.Models
{
	[Serializable]
	public class AclResourcesEntity : AclResourcesTableRow, IAclResource
	{
		/// <summary>
		/// Filled only through appendChild and the children setter, and emptied through
		/// removeChild; it is not read from the database or copied by Clone.
		/// </summary>
		private List<AclResourcesEntity> _children;
		private AclResourcesEntity _parent;
		public string parentName;

		public AclResourcesEntity() : base()
		{
			_children = new List<AclResourcesEntity>();
			_parent = null;
		}

		/// <summary>
		/// CopyFrom copies only the table columns and the state flags, so the clone starts with no
		/// children, no parent and no parentName.
		/// </summary>
		public override object Clone()
		{
			AclResourcesEntity clone = new AclResourcesEntity();

			clone.CopyFrom(this);

			return clone;
		}

		public virtual void CopyFrom(AclResourcesEntity source)
		{
			base.CopyFrom(source);
		}

		public bool hasChild
		{
			get
			{
				// Bounds one apart leave no room for a descendant: left 3 and right 4 give 1 and
				// false, while left 2 and right 7 give 5 and true. If either bound is null the
				// difference is null, and the comparison is false.
				int? diff = rightSide - leftSide;
				return diff > 1;
			}
		}

		public bool isAncestorOf(ITreeNode target)
		{
			AclResourcesEntity targetNode = target as AclResourcesEntity;

			int? left = targetNode.leftSide;

			// The bounds are strict, so a node is not its own ancestor. With this node at 2..7, a
			// target at left 3 gives true, and a null bound on either side gives false.
			if (left > this.leftSide && left < this.rightSide)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public bool isDescendantOf(ITreeNode target)
		{
			return target.isAncestorOf(this);
		}

		public IEnumerable<ITreeNode> children
		{
			set
			{
				_children.Clear();
				IEnumerator<ITreeNode> enumerator = value.GetEnumerator();
				while (enumerator.MoveNext())
				{
					_children.Add(enumerator.Current as AclResourcesEntity);
				}
			}
			get
			{
				// ToArray returns a new array, so callers cannot change the internal list through
				// it.
				return _children.ToArray();
			}
		}

		public ITreeNode parent
		{
			set
			{
				_parent = value as AclResourcesEntity;
			}
			get
			{
				return _parent;
			}
		}

		public void appendChild(ITreeNode child)
		{
			_children.Add(child as AclResourcesEntity);
			// Setting the parent here keeps both links in step; the children setter does not set
			// parents.
			child.parent = this;
		}

		public void removeChild(ITreeNode child)
		{
			int index;

			AclResourcesEntity childNode = child as AclResourcesEntity;

			// Children are matched by name, and only the first match is removed; the removed
			// child's parent link is left unchanged.
			index = _children.FindIndex(t => t.name == childNode.name);
			if (index < 0)
			{
				return;
			}

			_children.RemoveAt(index);
		}

		public string pathString
		{
			get
			{
				return TreeNode.createPathString(this);
			}
		}

		public List<string> path
		{
			get
			{
				return TreeNode.createPath(this);
			}
		}

		public ITreeNode find(IEnumerable<string> path)
		{
			return TreeNode.find(this, path);
		}

		public override void Map(DataRow row)
		{
			DataColumnCollection columns = row.Table.Columns;

			// parent_name exists only in queries that supply it, so it is read only when that
			// column is present.
			if (columns.Contains("parent_name"))
			{
				parentName = StringUtil.StringValue(row["parent_name"]);
			}

			base.Map(row);
		}
	}
}
