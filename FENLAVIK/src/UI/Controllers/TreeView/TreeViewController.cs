/*
 * A concrete, non-generic controller that binds an ITreeViewView to an ITreeViewModel using only
 * the shared base behaviour.
 */
using FENLAVIK.UI.Model.TreeView;
using FENLAVIK.UI.Views.TreeView;
using System.Windows.Forms;

namespace FENLAVIK.UI.Controllers.TreeView
{
	public class TreeViewController : TreeViewController<ITreeViewView, ITreeViewModel>
	{
		public TreeViewController(ITreeViewView treeViewView, ITreeViewModel treeViewModel) : base(treeViewView, treeViewModel)
		{
		}
	}
}
