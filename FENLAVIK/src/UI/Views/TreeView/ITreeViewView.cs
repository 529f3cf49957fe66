/*
 * Tree view contract. Nodes are added with typed data, BeginUpdate and EndUpdate bracket bulk
 * changes, and Filter takes either a predicate on WinForms tree nodes or no argument.
 */
using System;
using System.Windows.Forms;

namespace FENLAVIK.UI.Views.TreeView
{
    public interface ITreeViewView
    {
        event EventHandler Disposed;

        event EventHandler<string> SearchTextChanged;

        bool CheckBoxes { get; set; }

        bool SearchTextVisible { get; set; }

        string SearchText { get; set; }

        void BeginUpdate();

        void EndUpdate();

        void ClearNodes();

        ITreeNode<T> AddNode<T>( T data, string text ) where T : class;

        ITreeNode<T> AddNode<T>( T data, string text, int image, int selectedImage )
            where T : class;

        void Filter( Func<TreeNode, bool> filter );

        void Filter();
    }
}
