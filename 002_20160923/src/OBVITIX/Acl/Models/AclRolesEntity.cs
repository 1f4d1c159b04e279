/*
 * Holds one ACL role row and also serves as a node in a nested-set tree. The leftSide and
 * rightSide bounds answer the structural questions, hasChild and ancestry, without walking any
 * lists. A separate in-memory children list and parent link are kept by appendChild and
 * removeChild, and nothing here keeps them in step with the bounds. Path building and lookup by
 * path are handed to the static TreeNode helpers. Map reads an optional parent_name column and
 * then lets the base row map the table columns.
 */
using System;
using System.Data;
using System.Collections.Generic;
using OBVITIX.Models;
using OBVITIX.Util;
using System.Xml.Serialization;

using OBVITIX.Acl.Models.Base;

namespace OBVITIX.Acl.Models
{
	/**
	//ACL roles
	 */
	[Serializable]
	[XmlType(TypeName = "Role")]
	public class AclRolesEntity : AclRolesTableRow, ICloneable, IAclRole , ITreeNode , ITypedSerializable
	{
		private List<AclRolesEntity> _children;
		private AclRolesEntity _parent = null;
		
		public AclRolesEntity()
		{
			_children = new List<AclRolesEntity>();
			_parent = null;
		}

		///<summary>
		///Clone a object
		///</summary>
		public override object Clone()
		{
			AclRolesEntity ret = new AclRolesEntity();
			ret.CopyFrom(this);
			return ret;
		}

		///<summary>
		///Copy from source
		///</summary>
		public virtual void CopyFrom(AclRolesEntity source)
		{
			base.CopyFrom(source);
		}

		///////////////////////////////////////////////////////////////////////////////////
		// 实现TreeNode接口

		// 是否有子节点
		public bool hasChild
		{
			// A leaf has rightSide = leftSide + 1, so the gap is 1: bounds 4 and 5 give no child,
			// while 4 and 9 give a gap of 5 and report children. If either bound is null, the
			// lifted int? subtraction yields null and the comparison is false.
			get { return (rightSide - leftSide) > 1; }
		}

		//检查本节点是否是target的祖先节点
		public bool isAncestorOf(ITreeNode target)
		{			
	        AclRolesEntity bnode = target as AclRolesEntity;

	        // Expects target to be an AclRolesEntity. Ancestry holds when the target's left bound
	        // lies strictly inside this node's bounds: with this node at 2..9, a target at 4..5
	        // gives 4 > 2 and 4 < 9, so true.
	        return (bnode.leftSide > leftSide && bnode.leftSide < rightSide);
		}
		
		// 检查本节点是否是target的子孙节点
		public bool isDescendantOf(ITreeNode target)
		{
			// Runs the ancestor test with the two nodes swapped instead of comparing bounds a
			// second time.
			return target.isAncestorOf(this);
		}		


		public string parentName;

		[XmlIgnore]
		public IEnumerable<ITreeNode> children
		{
			// ToArray hands out a new array, so callers can't add or remove entries in the
			// internal list through it.
			get { return _children.ToArray(); }
			set
			{
				// The setter replaces the whole list. Any entry that is not an AclRolesEntity goes
				// in as null because of the `as` cast.
				_children.Clear();
				var enumerator = value.GetEnumerator();
				while (enumerator.MoveNext())
				{
					_children.Add(enumerator.Current as AclRolesEntity);
				}
			}
		}

		[XmlIgnore]
		public ITreeNode parent
		{
			get { return _parent; }
			// A value that is not an AclRolesEntity is stored as null.
			set { _parent = value as AclRolesEntity; }
		}
		
		public void appendChild(ITreeNode child)
		{
			_children.Add(child as AclRolesEntity);
			// Sets the back-link as well, so the child's parent points at this node after it is
			// added.
			child.parent = this;
		}
		
		public void removeChild(ITreeNode child)
		{
			// Matches by name, not by reference, and removes only the first match. The removed
			// child's parent link is left as it was.
			int index = _children.FindIndex(
				childNode => childNode.name == (child as AclRolesEntity).name
			);
			if (index < 0)
			{
				return;
			}
			
			_children.RemoveAt(index);
		}

		// 获取本节点的路径字符串
		public string pathString
		{
			get { return TreeNode.createPathString(this); }
		}
		
		public List<string> path
		{
			get { return TreeNode.createPath(this); }
		}		

		public ITreeNode find(IEnumerable<string> path)
		{
			return TreeNode.find(this, path);
		}
		
		//-------------------------------------------------

		public override void Map(DataRow row)
		{
			DataColumnCollection columns = row.Table.Columns;
			// parent_name exists only in result sets that include it. It is read here because the
			// base Map knows only the table's own columns.
			if(columns.Contains("parent_name")) parentName = StringUtil.StringValue(row["parent_name"]);			
			base.Map(row);
		}	
	}	
}
