using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Settings.KeyboardShortcuts
{
    /// <summary>
    /// Text editing control of a shortcut cell. Every key, arrows and clipboard combinations
    /// included, reaches KeyDown so it can be recorded; the grid does not act on it.
    /// </summary>
    public class CustomDataGridViewTextEditingControl : DataGridViewTextBoxEditingControl
    {
        public CustomDataGridViewTextEditingControl()
        {
            // Ctrl+C, Ctrl+V and the like are shortcuts to record, not clipboard commands.
            ShortcutsEnabled = false;
        }

        public override bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            return true;
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return true;
        }
    }
}
