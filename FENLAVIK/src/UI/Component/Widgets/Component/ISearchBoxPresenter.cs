/*
 * Presenter side of a search box. It holds typed items and the current selection, and its
 * SearchBoxView displays them. OnSelectedIndexChanged and Select take an index into the item list.
 */
using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Component.Widgets.Component
{
    public interface ISearchBoxPresenter<T>
    {
        event EventHandler SelectedIndexChanged;

        ISearchBoxView<T> SearchBoxView { get; }

        T SelectedItem { get; set; }
        int SelectedIndex { get; set; }
        object Tag { get; set; }

        void ClearItems();
        void SetItems(T[] items);
        void SetItems(List<T> list);
        void OnSelectedIndexChanged(int index);
        void Select(int index);
    }
}
