/*
 * Tree node contract that exposes its WinForms TreeView and TreeNode, tracks whether the node
 * should be expanded, forwards double-click and check events, and filters nodes with a predicate.
 */
using FENLAVIK.UI.Views.TreeView;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.TreeView.TreeNode
{
	public interface IBasicTreeNode<out T> : ITreeNode<T>
	{
		/// <summary>
		/// Fully qualified because, inside namespace FENLAVIK.UI.Component.TreeView.TreeNode, the
		/// bare names TreeView and TreeNode resolve to project namespaces rather than to the
		/// WinForms types.
		/// </summary>
		System.Windows.Forms.TreeView TreeView { get; }

		System.Windows.Forms.TreeNode TreeNode { get; }

		bool ShouldBeExpanded { get; set; }

		void FireDoubleClick();

		void FireBeforeCheck(TreeViewAction action);

		void FireAfterCheck(TreeViewAction action);		

		bool Filter(bool parentMatches, System.Func<System.Windows.Forms.TreeNode, bool> func);
	}
}
