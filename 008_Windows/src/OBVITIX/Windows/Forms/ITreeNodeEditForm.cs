/*
 * Dialog contract: Edit returns the result, GetEditData yields the data to save.
 */
using System.Windows.Forms;

namespace OBVITIX.Windows.Forms
{
	using OBVITIX.Models;
	
	public interface ITreeNodeEditForm
	{
		DialogResult Edit(ITreeNode nodeData);

		ITreeNode GetEditData();
	}
}
