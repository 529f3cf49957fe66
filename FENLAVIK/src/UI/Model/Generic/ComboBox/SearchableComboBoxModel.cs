/*
 * Keeps the combo box items and the selected one. SetValues rebuilds the items from the values,
 * SetSelectedValue looks one up by value equality, and Search filters them by text. The
 * SelectedItem setter raises SelectedItemChanged only when a different instance is stored.
 */
using FENLAVIK.UI.Component.Widgets.Component;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENLAVIK.UI.Model.Generic.ComboBox
{
    /// <summary>
    /// Holds the combo box items, each labelled with the data model's name or else the value's
    /// text, and the selected one.
    /// </summary>
    public class SearchableComboBoxModel<T> : ISearchableComboBoxModel<T>
    {
        public event EventHandler SelectedItemChanged;

        public ComboBoxItem<T>[] Items { get; private set; } = new ComboBoxItem<T>[0];

        private ComboBoxItem<T> selectedItem;
        public ComboBoxItem<T> SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // Checks the instance rather than the value, so setting the same item again raises
                // nothing, while a new item holding an equal value does raise the event.
                if (!ReferenceEquals(selectedItem, value))
                {
                    selectedItem = value;
                    SelectedItemChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public ComboBoxItem<T>[] Search(string query)
        {
            // A null or empty query becomes "", which every text contains, so all items are
            // returned.
            string text = (query ?? string.Empty).ToLower();
            return Items.Where(item => (item.Text ?? string.Empty).ToLower().Contains(text)).ToArray();
        }

        public T GetSelectedValue()
        {
            return SelectedItem != null ? SelectedItem.Value : default(T);
        }

        public void SetSelectedValue(T value)
        {
            // With no matching value, FirstOrDefault gives null, which clears the selection and
            // raises the event if something was selected.
            SelectedItem = Items.FirstOrDefault(item => EqualityComparer<T>.Default.Equals(item.Value, value));
        }

        public void SetValues(IEnumerable<T> values)
        {
            Items = (values ?? Enumerable.Empty<T>()).Select(value => new ComboBoxItem<T>(value, GetText(value))).ToArray();
            // A selection that is no longer among the items is dropped.
            if (SelectedItem != null && !Items.Any(item => EqualityComparer<T>.Default.Equals(item.Value, SelectedItem.Value)))
            {
                SelectedItem = null;
            }
            else if (SelectedItem != null)
            {
                // The field is written directly, so no event is raised when the selection moves to
                // the rebuilt item with the same value. With duplicate values, the first one is
                // used.
                selectedItem = Items.First(item => EqualityComparer<T>.Default.Equals(item.Value, selectedItem.Value));
            }
        }

        private static string GetText(T value)
        {
            // Data models are labelled by Name, other values by ToString, and a null value by "".
            var dataModel = value as FENLAVIK.Models.Data.DataModel;
            if (dataModel != null)
            {
                return dataModel.Name;
            }
            return value != null ? value.ToString() : string.Empty;
        }
    }
}
