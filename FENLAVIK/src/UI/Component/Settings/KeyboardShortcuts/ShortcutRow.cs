/*
 * Adapts a pair of DataGridView cells, one for an action name and one for its shortcut, into a
 * shortcut editing control. The grid's editing lifecycle calls the overrides: beginning an edit
 * shows EditText in the shortcut cell, and ending an edit puts the display Text back. Leaving the
 * cell, or pressing Escape or Return, raises Assign, while other key presses are forwarded through
 * TextBoxKeyDown. Every cell write runs through InvokeIfRequired on the owning grid.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Views.Generic;
using FENLAVIK.UI.Views.MessageBoxes;
using FENLAVIK.UI.Views.Settings;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Settings.KeyboardShortcuts
{
    public class ShortcutRow : AbstractCellControl, IShortcutControl, IVisibilityChangeableView
    {
        public object Tag { get; set; }
        public IMessageBoxDialog DialogBuilder { get; private set; }

        private DataGridViewTextBoxCell ActionCell { get; set; }
        private DataGridViewTextBoxCell ShortcutCell { get; set; }
        public event System.EventHandler Disposed;
        public event KeyEventHandler TextBoxKeyDown;
        public event System.EventHandler<bool> Assign;

        public string Text { get; set; }
        public string EditText { get; set; }

        public ShortcutRow(DataGridViewTextBoxCell actionCell, DataGridViewTextBoxCell shortcutCell)
        {
            ActionCell = actionCell;
            ShortcutCell = shortcutCell;
            // Later methods dereference each cell's DataGridView, so both cells are expected to
            // already sit in a grid.
            DialogBuilder = new ControlMessageBoxDialog(ShortcutCell.DataGridView);
        }

        public override void OnLeave()
        {
            base.OnLeave();
            // Leaving sends false, the same value Escape sends, so losing focus does not commit
            // the edit.
            this.InvokeSafe(Assign, this, false);
        }

        public override void OnBeginEdit()
        {
            base.OnBeginEdit();

            ShortcutCell.DataGridView.InvokeIfRequired(() => ShortcutCell.Value = EditText);
            SetShortcutEditText(EditText);
        }

        public override void OnEndEdit()
        {
            base.OnEndEdit();

            // Restores the stored display text as the cell value, then reapplies EditText to an
            // editing control if one is still open.
            SetShortcutDisplayText(Text);
            SetShortcutEditText(EditText);
        }

        public override void OnDisposed()
        {
            base.OnDisposed();
            this.InvokeSafe(Disposed, this, System.EventArgs.Empty);
        }

        public override void OnControlKeyDown(object sender, KeyEventArgs e)
        {
            // Only unmodified keys qualify; Ctrl+Return, for example, goes to TextBoxKeyDown.
            // Suppressing the key press keeps the grid from also acting on Escape or Return.
            if (!e.Alt && !e.Control && !e.Shift && (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Return))
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                // Return commits (true) and Escape cancels (false).
                this.InvokeSafe(Assign, this, e.KeyCode == Keys.Return);
            }
            else
            {
                this.InvokeSafe(TextBoxKeyDown, sender, e);
            }
        }

        public void SetShortcutDisplayText(string text)
        {
            ShortcutCell.DataGridView.InvokeIfRequired(() =>
            {
                Text = text;
                ShortcutCell.Value = Text;
            });
        }

        public void SetShortcutName(string name)
        {
            ActionCell.DataGridView.InvokeIfRequired(() => ActionCell.Value = name);
        }

        public void SetShortcutEditText(string text)
        {
            ShortcutCell.DataGridView.InvokeIfRequired(() =>
            {
                EditText = text;
                if (ShortcutCell.DataGridView.EditingControl is TextBox tb)
                {
                    tb.Text = EditText;
                    // Puts the caret after the last character with nothing selected.
                    tb.Select(EditText.Length, 0);
                }
            });
        }

        public void SetVisible(bool visible)
        {
            // Hides the whole grid row that holds the action cell.
            ActionCell.DataGridView.InvokeIfRequired(() => ActionCell.DataGridView.Rows[ActionCell.RowIndex].Visible = visible);
        }
    }
}
