/*
 * Defines empty, overridable hooks for a cell's edit, focus, key and disposal events, and a text
 * cell that is edited with CustomDataGridViewTextEditingControl.
 */
using FENLAVIK.UI.Forms.Settings.KeyboardShortcuts;
using System;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Settings.KeyboardShortcuts
{
    public abstract class AbstractCellControl
    {
        public virtual void OnBeginEdit() { }
        public virtual void OnEndEdit() { }

        public virtual void OnEnter() { }
        public virtual void OnLeave() { }
        public virtual void OnControlKeyDown(Object sender, KeyEventArgs e) { }

        public virtual void OnDisposed() { }
    }


    public class CustomDataGridViewTextBoxCell : DataGridViewTextBoxCell
    {
        public override Type EditType
        {
            get
            {
                // The grid creates an instance of this type as the editing control when the cell
                // enters edit mode.
                return typeof(CustomDataGridViewTextEditingControl);
            }
        }

    }
}
