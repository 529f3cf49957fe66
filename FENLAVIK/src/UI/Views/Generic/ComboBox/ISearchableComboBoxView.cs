/*
 * Combo box wrapper for search-as-you-type use. It forwards text, selection, key, format, focus
 * and drop-down events. Getters and setters cover the items, text, caret start, selected item and
 * drop-down state, so a presenter can change the list as the typed text changes.
 */
using System;
using System.Windows.Forms;

namespace FENLAVIK.UI.Views.Generic.ComboBox
{
    public interface ISearchableComboBoxView
    {
        event EventHandler TextUpdate;
        event EventHandler SelectedValueChanged;
        event EventHandler SelectedIndexChanged;
        event KeyEventHandler KeyDown;
        event ListControlConvertEventHandler Format;
        event EventHandler GotFocus;
        event EventHandler LostFocus;

        event EventHandler DropDown;
        event EventHandler DropDownClosed;

        event EventHandler Disposed;

        void ClearItems();

        object[] GetItems();

        void SetItems(object[] list);

        void SetDroppedDown(bool droppedDown);
        bool GetDroppedDown();

        void SetText(string text);

        string GetText();

        void SetSelectionStart(int start);

        void SetSelectedItem(object item);

        object GetSelectedItem();
    }
}
