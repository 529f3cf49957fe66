/*
 * Presents one grid row as a shortcut view: an action-name text cell and a shortcut combo cell.
 * Setters push names, option lists and the chosen shortcut into those cells on the grid's thread
 * through InvokeIfRequired. In the other direction, OnSelectedIndexChanged and OnDisposed pass the
 * user's pick and the row's disposal out as the Assign and Disposed events. The message box helper
 * is bound to the same grid that holds the shortcut cell.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Views.Generic;
using FENLAVIK.UI.Views.MessageBoxes;
using FENLAVIK.UI.Views.Settings;
using System;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Settings.KeyboardShortcuts
{
    public class MenuShortcutRow : AbstractCellControl, IMenuShortcutControl, IVisibilityChangeableView
    {
        private DataGridViewTextBoxCell ActionCell { get; set; }
        private DataGridViewComboBoxCell ShortcutCell { get; set; }

        public object Tag { get; set; }
        public IMessageBoxDialog DialogBuilder { get; private set; }

        public event EventHandler Disposed;
        public event EventHandler<int> Assign;

        public MenuShortcutRow(DataGridViewTextBoxCell actionCell, DataGridViewComboBoxCell shortcutCell)
        {
            ActionCell = actionCell;
            ShortcutCell = shortcutCell;
            DialogBuilder = new ControlMessageBoxDialog(ShortcutCell.DataGridView);
        }

        public override void OnDisposed()
        {
            base.OnDisposed();
            this.InvokeSafe(Disposed, this, EventArgs.Empty);
        }

        public void OnSelectedIndexChanged(int index)
        {
            this.InvokeSafe(Assign, this, index);
        }

        public void SetShortcutName(string name)
        {
            ActionCell.DataGridView.InvokeIfRequired(() => ActionCell.Value = name);
        }

        public void SetShortcutDisplayText(string text)
        {
            ShortcutCell.DataGridView.InvokeIfRequired(() =>
            {
                // A text missing from the current options is added first, so that the cell's value
                // is always one of its Items.
                if (!ShortcutCell.Items.Contains(text))                
                    ShortcutCell.Items.Add(text);                
                
                ShortcutCell.Value = text;
                // When this cell is the one being edited, its open combo box is also pointed at
                // the text, so the shown choice matches Value.
                if (ShortcutCell.DataGridView.CurrentCell == ShortcutCell && ShortcutCell.DataGridView.EditingControl is DataGridViewComboBoxEditingControl combobox)                
                    combobox.SelectedItem = text;                
            });
        }

        public void SetShortcutOptions(string[] options)
        {
            ShortcutCell.DataGridView.InvokeIfRequired(() =>
            {
                // Replaces the whole option list; the cell's current Value is not changed here.
                ShortcutCell.Items.Clear();
                ShortcutCell.Items.AddRange(options);
            });
        }

        public void SetVisible(bool visible)
        {
            // Hides or shows the whole row that holds the action cell, looked up in the grid by
            // its row index.
            ActionCell.DataGridView.InvokeIfRequired(() => ActionCell.DataGridView.Rows[ActionCell.RowIndex].Visible = visible);
        }
    }
}
