/*
 * Status strip combo box that raises events on drop-down and committed selection, and takes items
 * and a selection.
 */
using System;

namespace FENLAVIK.UI.Views.Main.StatusStrip
{
    public interface IComboBoxControlView
    {
        event EventHandler DropDownShow;
        event EventHandler DropDownSelectionChangeCommited;

        object SelectedItem { get; }

        void SetItems(object[] items);

        void SetSelectedItem(object item);
    }
}
