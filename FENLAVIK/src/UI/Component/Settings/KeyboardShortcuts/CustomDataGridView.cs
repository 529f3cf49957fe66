/*
 * Lets a text box that is editing a cell keep dialog keys such as Enter and Tab, rather than the
 * grid acting on them.
 */
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Settings.KeyboardShortcuts
{
    public class CustomDataGridView : DataGridView
    {
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (EditingControl is TextBox)            
                return false;            
        
            return base.ProcessDialogKey(keyData);
        }
    }
}
