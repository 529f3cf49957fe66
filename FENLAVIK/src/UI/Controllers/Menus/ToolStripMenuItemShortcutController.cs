/*
 * Keeps a ToolStripMenuItem's ShortcutKeys in step with the stored keyboard shortcut for one id.
 * The constructor applies the stored value as Keys once, and a handler on the shortcuts'
 * replacement event reapplies it whenever a replacement targets that id.
 */
using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;
using System;
using System.Windows.Forms;

namespace FENLAVIK.UI.Controllers.Menus
{
    public class ToolStripMenuItemShortcutController
    {
        private string Id { get; set; }

        private ToolStripMenuItem Item { get; set; }

        private IKeyboardShortcutsSettingsModel Model { get; set; }

        public ToolStripMenuItemShortcutController(ToolStripMenuItem item, IKeyboardShortcutsSettingsModel model, string id)
        {
            Item = item;
            Model = model;
            Id = id;
            // If no shortcut is stored for the id, the existing ShortcutKeys stay untouched.
            IMenuShortcut shortcut = Model.KeyboardShortcuts.GetMenuShortcut(id);
            if (shortcut != null) Item.ShortcutKeys = shortcut.ToKeys();

            Model.KeyboardShortcuts.MenuShortcutReplaced += OnKeyboardShortcutsMenuShortcutReplaced;
        }

        private void OnKeyboardShortcutsMenuShortcutReplaced(object sender, Tuple<IMenuShortcut, IMenuShortcut> e)
        {
            // The match uses only the new shortcut's id (Item2); the replaced one (Item1) is not
            // consulted.
            if (e.Item2.Id == Id) {
                Item.ShortcutKeys = e.Item2.ToKeys();
            }
        }

    }
}
