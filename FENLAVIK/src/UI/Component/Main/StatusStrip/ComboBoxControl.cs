using System;
using System.Windows.Forms;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Views.Main.StatusStrip;

namespace FENLAVIK.UI.Component.Main.StatusStrip
{
    /// <summary>
    /// Drop-down list of the status strip. DropDownShow is raised as the list opens, so the
    /// presenter can refill it first.
    /// </summary>
    public class ComboBoxControl : ComboBox, IComboBoxControlView
    {
        public event EventHandler DropDownShow;
        public event EventHandler DropDownSelectionChangeCommited;

        public ComboBoxControl()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            FlatStyle = FlatStyle.Flat;
            BackColor = Theme.SurfaceRaised;
            ForeColor = Theme.TextPrimary;
            DropDown += (sender, e) => DropDownShow?.Invoke(this, e);
            SelectionChangeCommitted += (sender, e) => DropDownSelectionChangeCommited?.Invoke(this, e);
        }

        public void SetItems(object[] items)
        {
            Run(() =>
            {
                BeginUpdate();
                Items.Clear();
                Items.AddRange(items);
                EndUpdate();
            });
        }

        /// <summary>
        /// An item that is not in the list leaves nothing selected.
        /// </summary>
        public void SetSelectedItem(object item)
        {
            Run(() => SelectedIndex = item == null ? -1 : Items.IndexOf(item));
        }

        /// <summary>
        /// Runs the change on the UI thread. Timers keep reporting while the strip is built and
        /// while it closes; without a window handle the change is made directly, and a change that
        /// meets the handle going away is dropped.
        /// </summary>
        private void Run(Action action)
        {
            if (IsDisposed || Disposing) return;
            try
            {
                if (IsHandleCreated) this.InvokeIfRequired(action);
                else action();
            }
            catch (Exception e) when ((e is ObjectDisposedException || e is InvalidOperationException) && (IsDisposed || Disposing || !IsHandleCreated))
            {
            }
        }
    }
}
