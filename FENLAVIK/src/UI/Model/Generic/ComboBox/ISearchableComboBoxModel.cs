using FENLAVIK.UI.Component.Widgets.Component;
using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.Generic.ComboBox
{
    /// <summary>
    /// Items of a searchable combo box and the one selected among them.
    /// </summary>
    public interface ISearchableComboBoxModel<T>
    {
        /// <summary>
        /// Raised when SelectedItem changes to a different item.
        /// </summary>
        event EventHandler SelectedItemChanged;

        ComboBoxItem<T>[] Items { get; }

        ComboBoxItem<T> SelectedItem { get; set; }

        /// <summary>
        /// The items whose text contains the (lower-case) query, ignoring case.
        /// </summary>
        ComboBoxItem<T>[] Search(string query);

        T GetSelectedValue();

        /// <summary>
        /// Selects the item holding the value; a value not among the items clears the selection.
        /// </summary>
        void SetSelectedValue(T value);

        /// <summary>
        /// Replaces the items with one item per value.
        /// </summary>
        void SetValues(IEnumerable<T> values);
    }
}
