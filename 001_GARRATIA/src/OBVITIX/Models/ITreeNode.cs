/*
 * Defines a named tree node with an integer id, parent and child links that XmlSerializer skips,
 * ancestry tests, child editing, its path as text or list, and lookup by a name path.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace OBVITIX.Models
{
    public interface ITreeNode
    {
        int id { get;set;}
        string name { get;set;}

        [XmlIgnore]
        IEnumerable<ITreeNode> children { get; set; }
        
        [XmlIgnore]
        ITreeNode parent { get; set; }
    
        bool hasChild { get; }

        bool isAncestorOf(ITreeNode target);
        bool isDescendantOf(ITreeNode target);

        void appendChild(ITreeNode child);

        void removeChild(ITreeNode child);

        string pathString { get; }

        List<string> path { get; }

        ITreeNode find(IEnumerable<string> path);
    }
}
