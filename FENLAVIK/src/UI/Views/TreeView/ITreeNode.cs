/*
 * Tree node contract holding a Tag and typed data. It reports double clicks and check changes,
 * adds children of any reference type with optional image indexes, and manages context menu
 * entries by text. Because T is declared out, a node of a derived type can be used as a node of
 * its base type.
 */
using System;
using System.Windows.Forms;

namespace FENLAVIK.UI.Views.TreeView
{
    public interface ITreeNode<out T>
    {
        object Tag { get; set; }

        T Data { get; }

        event EventHandler DoubleClick;

        event EventHandler<TreeViewAction> BeforeCheck;

        event EventHandler<TreeViewAction> AfterCheck;

        bool Checked { get; set; }

        bool IsSelected { get; set; }

        ITreeNode<T1> AddNode<T1>( T1 data, string text ) where T1 : class;

        ITreeNode<T1> AddNode<T1>( T1 data, string text, int image, int selectedImage ) where T1 : class;

        void AddContextMenu( string text, EventHandler callback );

        void RemoveContextMenu( string text );

        void ExpandAll();
    }
}
