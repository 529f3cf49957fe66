/*
 * Builds the keyboard shortcuts settings page from a working KeyboardShortcuts object made from
 * the settings model's groups, shortcuts and menu shortcuts. It creates a group controller for an
 * "All" entry plus one per group, then one controller per menu shortcut and per shortcut, each
 * with a view made by the page. Search text is forwarded to every shortcut controller as a name
 * filter, and Save hands the working object back to the settings model. The page's event
 * subscriptions are dropped when the page is disposed.
 */
using System;
using System.Collections.Generic;
using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;
using FENLAVIK.UI.Views.Settings;
using System.Linq;

namespace FENLAVIK.UI.Controllers.Settings.KeyboardShortcuts
{
    public class KeyboardShortcutsController
    {
        public IKeyboardShortcutsPage View
        {
            get;
            private set;
        }
        public IKeyboardShortcutsSettingsModel Model
        {
            get;
            private set;
        }
        private FENLAVIK.UI.Model.Settings.KeyboardShortcuts.KeyboardShortcuts KeyboardShortcuts
        {
            get;
            set;
        }
        private List<GroupControlController> GroupControlControllers
        {
            get;
            set;
        }
        private List<MenuShortcutControlController> MenuShortcutControlControllers
        {
            get;
            set;
        }
        private List<ShortcutControlController> ShortcutControlControllers
        {
            get;
            set;
        }

        public KeyboardShortcutsController(IKeyboardShortcutsPage view, IKeyboardShortcutsSettingsModel model)
        {
            View = view;
            Model = model;

            View.SearchTextChanged += OnViewSearchTextChanged;
            View.Disposed += OnViewDisposed;

            // The child controllers edit this object, not Model.KeyboardShortcuts, and their
            // changes reach the settings model only through Save.
            KeyboardShortcuts = new FENLAVIK.UI.Model.Settings.KeyboardShortcuts.KeyboardShortcuts(
                                    Model.KeyboardShortcuts.GetGroups(),
                                    Model.KeyboardShortcuts.GetShortcuts(),
                                    Model.KeyboardShortcuts.GetMenuShortcuts());


            
            // The two shortcut controller lists are created empty and handed to every group
            // controller before they are filled, so all groups filter the same complete lists.
            GroupControlControllers = new List<GroupControlController>();
            MenuShortcutControlControllers = new List<MenuShortcutControlController>();
            ShortcutControlControllers = new List<ShortcutControlController>();

            // "All" group
            var groupControlController = new GroupControlController(View, View.CreateGroupControl(), KeyboardShortcuts, string.Empty, MenuShortcutControlControllers, ShortcutControlControllers);
            // The "All" entry uses string.Empty as its id, which the group controller shows under
            // the default name and turns into a null filter on selection.
            GroupControlControllers.Add(groupControlController);

            // Add custom groups
            foreach (var group in KeyboardShortcuts.GetGroups())
            {
                // Group Visual
                var myGroupControlController = new GroupControlController(View, View.CreateGroupControl(), KeyboardShortcuts, group.Id, MenuShortcutControlControllers, ShortcutControlControllers);
                GroupControlControllers.Add(myGroupControlController);
            }

            // Add shortcuts to the groups
            foreach (var menuShortcut in KeyboardShortcuts.GetMenuShortcuts())
            {
                MenuShortcutControlControllers.Add(new MenuShortcutControlController(View.CreateMenuShortcutControl(), KeyboardShortcuts, menuShortcut.Id));
            }
            foreach (var shortcut in KeyboardShortcuts.GetShortcuts())
            {
                ShortcutControlControllers.Add(new ShortcutControlController(View.CreateShortcutControl(), KeyboardShortcuts, shortcut.Id));
            }

            // Selection happens last, once both lists hold every controller, because the group
            // controllers filter through those same lists.
            groupControlController.Select();
        }

        private void OnViewSearchTextChanged(object sender, string text)
        {
            foreach (var controller in MenuShortcutControlControllers)
            {
                controller.FilterByName(text);
            }
            foreach (var controller in ShortcutControlControllers)
            {
                controller.FilterByName(text);
            }
        }

        private void OnViewDisposed(object sender, EventArgs e)
        {
            // Removing both handlers, this one included, releases the page's references to this
            // controller once the page is gone.
            View.SearchTextChanged -= OnViewSearchTextChanged;
            View.Disposed -= OnViewDisposed;
        }

        public void Save()
        {
            // This is the only place the edited KeyboardShortcuts object is handed to the settings
            // model.
            Model.Save(KeyboardShortcuts);
        }
    }
}
