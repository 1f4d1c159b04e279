/*
 * Builds a parent/child tree of named nodes. Each node keeps a private child list and a parent
 * reference, and appendChild links both directions. Paths are lists of node names from the top
 * down. createPath walks parent links upward and stops at an unnamed node. find walks children
 * downward one name at a time, so a path from createPath on a tree whose root is unnamed can be
 * fed back to find on that root. Ancestor and descendant checks compare node references along the
 * parent chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OBVITIX.Util;

namespace OBVITIX.Models
{
    /// <summary>
    /// オブジェクトのツリー構造を表すクラス
    /// </summary>
    public class TreeNode : ITreeNode
    {
        /// <summary>
        /// 一意ID
        /// </summary>
        protected int _id;
        /// <summary>
        /// オブジェクトの表示名
        /// </summary>
        protected string _name;
        /// <summary>
        /// 子ノード
        /// </summary>
        private List<TreeNode> _children;
        /// <summary>
        /// 親ノード
        /// </summary>
        private TreeNode _parent;

        /// <summary>
        /// 一意ID

        /// </summary>
        public int id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// 表示名
        /// </summary>
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// 子ノードを所有しているか

        /// </summary>
        public bool hasChild
        {
            get
            {
                // The constructor always creates the list, so this never sees null.
                return _children.Count > 0;
            }
        }

        ///<summary>
        ///コンストラクタ
        ///</summary>
        public TreeNode()
        {
            this._name = "";
            this._children = new List<TreeNode>();
            this._parent = null;
        }

        /// <summary>
        /// 引数に指定されたノードの祖先であるか判定する
        /// </summary>
        /// <param name="target">判定するノード</param>
        /// <returns></returns>
        public bool isAncestorOf(ITreeNode target)
        {
            return isAncestorOf(this, target); 
        }

        /// <summary>
        /// 引数に指定されたノードを親とするノードであるかを判定する
        /// </summary>
        /// <param name="target">判定対象のノード</param>
        /// <returns></returns>
        public bool isDescendantOf(ITreeNode target)
        {
            return isDescendantOf(this, target);
        }

        /// <summary>
        /// 子ノード
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public IEnumerable<ITreeNode> children
        {
            get
            {
                // A copy is returned, so callers can enumerate it while children are added or
                // removed.
                return this._children.ToArray();
            }
            set
            {
                // Replacing the children does not set the new children's parent. Any item that is
                // not a TreeNode is stored as null by the 'as' cast.
                this._children.Clear();
                IEnumerator<ITreeNode> enumerator = value.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    this._children.Add(enumerator.Current as TreeNode);
                }
            }
        }

        /// <summary>
        /// 親ノード
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ITreeNode parent
        {
            get
            {
                return _parent;
            }
            set
            {
                // A parent that is not a TreeNode is stored as null.
                _parent = value as TreeNode;
            }
        }


        /// <summary>
        /// 子ノードを追加する
        /// </summary>
        /// <param name="child">追加する子ノード</param>
        public void appendChild(ITreeNode child)
        {
            // The child is not removed from any previous parent, and adding the same node twice
            // lists it twice.
            this._children.Add(child as TreeNode);
            child.parent = this;
        }

       /// <summary>
        /// 子ノードを削除する
       /// </summary>
       /// <param name="child">子ノード</param>
        public void removeChild(ITreeNode child)
        {
            // Matching is by name, not by reference, so the first child with the same name is
            // removed even if it is a different object. The removed node's parent link is left as
            // it was.
            int index = _children.FindIndex(t => t.name == (child as TreeNode).name);
            if (index < 0)
            {
                return;
            }
            _children.RemoveAt(index);
        }

        /// <summary>
        /// このノードに続くパスを文字列形式で取得する
        /// </summary>
        public string pathString
        {
            get
            {
                return createPathString(this);
            }
        }
        
        /// <summary>
        /// このノードに続くパスを表す文字列型の配列を取得する
        /// </summary>
        public List<string> path
        {
            get
            {
                return createPath(this);
            }
        }

        /// <summary>
        /// 与えられたパスに対応するノードが無ければnullを返す
        /// 与えられたツリーは、rootであることが前提となる
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public ITreeNode find(IEnumerable<string> path)
        {
            return find(this, path);
        }

        /// <summary>
        /// 与えられたパスに対応するノードが無ければnullを返す
        /// 与えられたツリーは、rootであることが前提となる
        /// </summary>
        /// <param name="tree">ツリー構造を持っているnode</param>
        /// <param name="path">検索するパス</param>
        /// <returns></returns>
        public static ITreeNode find(ITreeNode tree, IEnumerable<string> path)
        {
            // An empty path leaves ret at null, so the tree itself is never returned. The tree's
            // own name is not part of the path.
            ITreeNode ret = null;
            ITreeNode currentNode = tree;
            IEnumerator<string> itr = path.GetEnumerator();
            while(itr.MoveNext())
            {
                IEnumerator<ITreeNode> c = currentNode.children.GetEnumerator();
                ret = null;
                // The loop does not stop at the first match, so when siblings share a name, the
                // last one wins.
                while(c.MoveNext())
                {
                    if (c.Current.name == itr.Current) {
                        ret = c.Current;
                    } else {
                        //do nothing
                    }
                }
                // For example, path ["a","b"] first picks the child "a" of the tree, then the
                // child "b" of "a". If either is missing, the result is null.
                if (ret == null) break;
                currentNode = ret;
            }
            return ret;
        }

        /// <summary>
        /// パスを文字列型の配列で返す
        /// </summary>
        /// <param name="tree">ツリー構造を持っているnode</param>
        /// <returns></returns>
        public static List<string> createPath(ITreeNode tree)
        {
            List<string> ret = new List<string>();
            // The node's own name is always added, even when it is empty. Only ancestors with an
            // empty name end the walk.
            ret.Add(tree.name);
            for (ITreeNode current = tree.parent;
                current != null;
                current = current.parent)
            {
                if (current.name == "") { break; }
                ret.Add(current.name);
            }
            // Names are collected from the node upward, then reversed. For example, node "b" under
            // "a" under an unnamed root gives ["b","a"], which becomes ["a","b"].
            ret.Reverse();
            return ret;
        }

        /// <summary>
        /// パスを"/"区切りの文字列で返す
        /// </summary>
        /// <param name="tree">ツリー構造を持っているnode</param>
        /// <returns></returns>
        public static string createPathString(ITreeNode tree)
        {
            List<string> names = createPath(tree);
            // For the example above, this gives "a/b".
            return StringUtil.Join(names, "/");
        }

        /// <summary>
        /// 引数に指定されたノードの子孫であるかを判定
        /// </summary>
        /// <param name="target">自分がその子孫であるかを判定するノード</param>
        /// <param name="node">自分</param>
        /// <returns></returns>
        public static bool isAncestorOf(ITreeNode target,ITreeNode node)
        {
            bool ret = false;
            // Only strict ancestors are checked, so a node is never its own ancestor. The parent
            // chain must end in null for the loop to finish.
            for (ITreeNode current = node.parent;
                 current != null;
                 current = current.parent)
            {
                // This is a reference comparison, not a name comparison. For example, with root →
                // a → b, isAncestorOf(root, b) is true and isAncestorOf(b, root) is false.
                if (target == current)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// 引数に指定されたノードを親とするノードであるかを判定
        /// </summary>
        /// <param name="target">自分の子孫であるかを判定するノード</param>
        /// <param name="node">自分</param>
        /// <returns></returns>
        public static bool isDescendantOf(ITreeNode target, ITreeNode node)
        {
            // The arguments are swapped, so this is true when 'target' lies on the parent chain
            // above 'node'. For example, isDescendantOf(root, b) with root → a → b gives
            // isAncestorOf(b, root), which is false.
            return isAncestorOf(node, target);
        }
    }
}
