using FENLAVIK.UI.Model.TreeView;
using FENLAVIK.UI.Views.TreeView;
using FENLAVIK.Util.ComponentModel;
using System;

namespace FENLAVIK.UI.Controllers.TreeView
{
    /// <summary>
    /// Binds a searchable tree view to its model: the view's search text goes to the model, and a
    /// change of the model's search text filters the tree.
    /// </summary>
    public class TreeViewController<V, M>
        where V : ITreeViewView
        where M : ITreeViewModel
    {
        public V TreeViewView { get; private set; }

        public M TreeViewModel { get; private set; }

        public TreeViewController(V treeViewView, M treeViewModel)
        {
            TreeViewView = treeViewView;
            TreeViewModel = treeViewModel;

            TreeViewView.SearchTextChanged += TreeViewView_SearchTextChanged;
            TreeViewView.Disposed += TreeViewView_Disposed;
            TreeViewModel.PropertyChanged += TreeViewModel_PropertyValueChanged;
        }

        private void TreeViewView_SearchTextChanged(object sender, string e)
        {
            TreeViewModel.SearchText = e;
        }

        private void TreeViewModel_PropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            TreeViewModel_PropertyChanged(sender, e);
        }

        /// <summary>
        /// Unhooks the model, so a model that outlives the view keeps no reference to it.
        /// </summary>
        protected virtual void TreeViewView_Disposed(object sender, EventArgs e)
        {
            TreeViewView.SearchTextChanged -= TreeViewView_SearchTextChanged;
            TreeViewView.Disposed -= TreeViewView_Disposed;
            TreeViewModel.PropertyChanged -= TreeViewModel_PropertyValueChanged;
        }

        protected virtual void TreeViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ITreeViewModel.SearchText))
            {
                // The view's own box already shows text the user typed; a change made in code is
                // copied back to it.
                if (TreeViewView.SearchText != TreeViewModel.SearchText)
                {
                    TreeViewView.SearchText = TreeViewModel.SearchText;
                }
                UpdateFilter(TreeViewModel.SearchText);
            }
        }

        /// <summary>
        /// Shows the nodes whose text contains the search text, ignoring case; an empty text shows
        /// every node.
        /// </summary>
        protected virtual void UpdateFilter(string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
            {
                TreeViewView.Filter(null);
            }
            else
            {
                string text = searchText.ToLower();
                TreeViewView.Filter(treeNode => treeNode.Text.ToLower().Contains(text));
            }
        }
    }
}
