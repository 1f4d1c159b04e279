using OBVITIX.Models;

namespace OBVITIX.Acl
{
	/// <summary>
	/// The interface of acl resource (a node of the resource tree).
	/// </summary>
	public interface IAclResource : ITreeNode, ITypedSerializable
	{
	}
}
