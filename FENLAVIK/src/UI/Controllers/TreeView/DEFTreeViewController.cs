using FENLAVIK.UI.Component.TreeView.TreeNode;
using FENLAVIK.UI.Model.TreeView;
using FENLAVIK.UI.Views.TreeView;
using FENLAVIK.Xml.Model.Net.Resources;
using System;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Controllers.TreeView
{
    /// <summary>
    /// Tree controller that can also hide definition files not compatible with the connected
    /// control unit's ECUDEFInfo.
    /// </summary>
    public class DEFTreeViewController : TreeViewController<ITreeViewView, ITreeViewModel>
    {

		public bool FilterDEF { get; set; } = false;
		public DEFInfo ECUDEFInfo { get; set; }

		public DEFTreeViewController(ITreeViewView treeViewView, ITreeViewModel treeViewModel) : base(treeViewView, treeViewModel)
		{
			// Starts with an empty DEFInfo so the compatibility check never gets a null argument.
			this.ECUDEFInfo = new DEFInfo();
		}
		/// <summary>
		/// Filter the current tree view with the current text set in the model
		/// </summary>
		public void UpdateFilter()
		{
			if (TreeViewModel.SearchText != null)
			{
				UpdateFilter(TreeViewModel.SearchText);
			}
			else
			{
				// A null search text is treated as empty, which shows every node unless FilterDEF
				// is set.
				UpdateFilter("");
			}
		}
		protected override void TreeViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName.Equals("SearchText"))
			{
				// Passes SearchText as is; a null value is handled by IsNullOrEmpty in the
				// overload.
				UpdateFilter(TreeViewModel.SearchText);
			}
		}

		/// <summary>
		/// <para>Filter the current tree view by the given search text.</para>
		/// <para>Must have FilterDEF set to true to filter based on the NodePath in the Data.</para>
		/// </summary>
		/// <param name="searchText"></param>
		protected override void UpdateFilter(string searchText)
		{
			if (!string.IsNullOrEmpty(searchText))
			{
				TreeViewView.Filter(treeNode =>
				{
					bool isCompatible = true; ;
					Console.WriteLine("Filtering here " + searchText);
					if (FilterDEF)
					{
						// With FilterDEF on, nodes not tagged as a definition file, such as
						// folders, are hidden.
						isCompatible = false;
						if (treeNode.Tag is BasicTreeNode<DEFFileInfo>)
						{
							isCompatible = (treeNode.Tag as BasicTreeNode<DEFFileInfo>).Data.DEFInfo.IsCompatibleWith(ECUDEFInfo);
						}
					}
					// Match is case-insensitive substring; "abc" matches a node named "XABCY".
					return isCompatible && treeNode.Text.ToLower().Contains(searchText.ToLower());
				});
			}
			else
			{
				// No search text: everything passes when FilterDEF is off, otherwise only
				// compatible definition files.
				TreeViewView.Filter(treeNode => !FilterDEF || (treeNode.Tag is BasicTreeNode<DEFFileInfo> && (treeNode.Tag as BasicTreeNode<DEFFileInfo>).Data.DEFInfo.IsCompatibleWith(ECUDEFInfo)));
			}
		}

	}
}
