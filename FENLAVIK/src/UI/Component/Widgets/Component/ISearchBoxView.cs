/*
 * View side of the search box. It holds ComboBoxItem<T> wrappers and links back to its presenter
 * through SearchBoxPresenter.
 */
using System.Collections.Generic;

namespace FENLAVIK.UI.Component.Widgets.Component
{
    public interface ISearchBoxView<T>
    {
        ISearchBoxPresenter<T> SearchBoxPresenter { get; set; }

        ComboBoxItem<T> SelectedComboBoxItem { get; set; }
        void ClearItems();
        void SetItems(ComboBoxItem<T>[] items);
        void SetItems(List<ComboBoxItem<T>> list);
        void Select(int index);
    }
}
