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
            this.InvokeIfRequired(() =>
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
            this.InvokeIfRequired(() => SelectedIndex = item == null ? -1 : Items.IndexOf(item));
        }
    }
}
