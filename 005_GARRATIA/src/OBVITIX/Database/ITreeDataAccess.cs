using System.Collections.Generic;
using OBVITIX.Models;

namespace OBVITIX.Database
{
	/// <summary>
	/// Interface ITreeDataAccess
	/// </summary>
	public interface ITreeDataAccess
	{
		// Tree functions
		List<ITreeNode> findChildNodes(ITreeNode parentNode);
		/// <summary>
		/// The node passed in only serves as the key specification for the lookup.
		/// </summary>
		ITreeNode findOne(ITreeNode keySpec);

		// Update
		int save(ITreeNode node);
		int delete(ITreeNode node);

		// New Node
		ITreeNode newNode();
	}
}
