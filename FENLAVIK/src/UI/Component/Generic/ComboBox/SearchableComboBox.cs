using System.Linq;
using FENLAVIK.UI.Views.Generic.ComboBox;

namespace FENLAVIK.UI.Component.Generic.ComboBox
{
    /// <summary>
    /// Combo box whose item list is replaced by the controller as the user types
    /// (see <see cref="FENLAVIK.UI.Controllers.Generic.ComboBox.SearchableComboBoxController{T}"/>).
    /// The events of the interface are the combo box's own.
    /// </summary>
    public class SearchableComboBox : System.Windows.Forms.ComboBox, ISearchableComboBoxView
    {
        public void ClearItems()
        {
            Items.Clear();
        }

        public object[] GetItems()
        {
            return Items.Cast<object>().ToArray();
        }

        public void SetItems(object[] list)
        {
            BeginUpdate();
            Items.Clear();
            // The controller passes the model's selected item alone, which may be null.
            Items.AddRange(list.Where(item => item != null).ToArray());
            EndUpdate();
        }

        public void SetDroppedDown(bool droppedDown)
        {
            DroppedDown = droppedDown;
        }

        public bool GetDroppedDown()
        {
            return DroppedDown;
        }

        public void SetText(string text)
        {
            Text = text;
        }

        public string GetText()
        {
            return Text;
        }

        public void SetSelectionStart(int start)
        {
            SelectionStart = start;
        }

        public void SetSelectedItem(object item)
        {
            SelectedItem = item;
        }

        public object GetSelectedItem()
        {
            return SelectedItem;
        }
    }
}
