using OBVITIX.Models;

namespace OBVITIX.Acl
{
	/// <summary>
	/// The interface of acl role (a node of the role tree).
	/// </summary>
	public interface IAclRole : ITreeNode, ITypedSerializable
	{
	}
}
