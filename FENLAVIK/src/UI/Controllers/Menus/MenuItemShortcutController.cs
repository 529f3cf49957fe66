/*
 * Keeps a WinForms MenuItem's Shortcut in step with the stored keyboard shortcut for one id. The
 * constructor applies the stored value once, and a handler on the shortcuts' replacement event
 * reapplies it whenever a replacement targets that id.
 */
using System;
using System.Windows.Forms;

using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;

namespace FENLAVIK.UI.Controllers.Menus
{
    public class MenuItemShortcutController
    {
        private string Id { get; set; }

        private MenuItem Item { get; set; }

        private IKeyboardShortcutsSettingsModel Model { get; set; }

        public MenuItemShortcutController(MenuItem item, IKeyboardShortcutsSettingsModel model, string id)
        {
            Item = item;
            Model = model;
            Id = id;
            // When nothing is stored for the id, the item keeps whatever Shortcut it already had.
            IMenuShortcut shortcut = Model.KeyboardShortcuts.GetMenuShortcut(id);
            if (shortcut != null) Item.Shortcut = shortcut.ToMenuShortcut();

            Model.KeyboardShortcuts.MenuShortcutReplaced += OnKeyboardShortcutsMenuShortcutReplaced;
        }

        private void OnKeyboardShortcutsMenuShortcutReplaced(object sender, Tuple<IMenuShortcut, IMenuShortcut> e)
        {
            // Only the new shortcut (Item2) is matched by id, so the item follows whichever
            // shortcut now carries its id; Item1 is ignored.
            if (e.Item2.Id == Id) {
                Item.Shortcut = e.Item2.ToMenuShortcut();
            }
        }
    }
}
