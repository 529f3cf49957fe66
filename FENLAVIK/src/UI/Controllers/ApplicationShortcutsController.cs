/*
 * Connects keyboard shortcuts from the settings to tab navigation in the application view. The
 * constructor creates a ShortcutsController over the view and shortcuts model, then binds each
 * configured shortcut to one handler, which is unbound again when the view is disposed. The
 * handler picks the action by shortcut id: next or previous tab, or a numbered tab read from the
 * id.
 */
using FENLAVIK.UI.Controllers.Shortcuts;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;
using FENLAVIK.UI.Views.Main;
using System;
using System.Text.RegularExpressions;

namespace FENLAVIK.UI.Controllers
{
    public class ApplicationShortcutsController
    {
        #region Getters / Setters

        /// <summary>
        /// Gets the application view
        /// </summary>
        public IApplicationView View { get; private set; }

        /// <summary>
        /// Gets the application model
        /// </summary>
        public IApplicationModel Model { get; private set; }

        private ShortcutsController ShortcutsController { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Binding happens here, so each shortcut listed in settings at construction time goes to
        /// OnKeyboardShortcutTriggered.
        /// </summary>
        public ApplicationShortcutsController(IApplicationView view, IApplicationModel model)
        {
            View = view;
            Model = model;

            // Create the shortcuts controller
            ShortcutsController = new ShortcutsController(View, Model.ShortcutsModel);

            foreach (IShortcut shortcut in Model.SettingsModel.KeyboardShortcutsModel.KeyboardShortcuts.GetShortcuts())
            {
                Model.ShortcutsModel.Bind(shortcut, OnKeyboardShortcutTriggered);
            }

            View.Disposed += OnViewDisposed;
        }

        #endregion

        #region Event receivers

        /// <summary>
        /// Fetches the shortcut list again and unbinds the same handler method that the constructor
        /// bound.
        /// </summary>
        private void OnViewDisposed(object sender, EventArgs e)
        {
            // Unbind any shortcut
            foreach (IShortcut shortcut in Model.SettingsModel.KeyboardShortcutsModel.KeyboardShortcuts.GetShortcuts())
            {
                Model.ShortcutsModel.Unbind(shortcut, OnKeyboardShortcutTriggered);
            }
        }

        /// <summary>
        /// The next and previous ids are checked first, and they act only when a widget layout
        /// exists; any other id is tried against the numbered-tab pattern, and ids matching nothing
        /// are ignored.
        /// </summary>
        private void OnKeyboardShortcutTriggered(object sender, IShortcut e)
        {
            // -> Layout
            if (e.Id == KeyboardShortcutsIds.LAYOUT_TAB_JUMP_NEXT)
            {
                if (Model.WidgetLayout != null)
                {
                    View.SelectNextTab();
                }
            }
            else if (e.Id == KeyboardShortcutsIds.LAYOUT_TAB_JUMP_PREVIOUS)
            {
                if (Model.WidgetLayout != null)
                {
                    View.SelectPreviousTab();
                }
            }
            else
            {
                Match matches = Regex.Match(e.Id, KeyboardShortcutsIds.LAYOUT_TAB_JUMP_TO_NUMBER_REGEX);
                if (matches.Success)
                {
                    int index = 0;
                    // Group 1 is read as a 1-based tab number, so a captured "3" selects index 2;
                    // text that fails to parse selects nothing.
                    if (Int32.TryParse(matches.Groups[1].Value, out index))
                    {
                        View.SelectTab(index - 1);
                    }
                }
            }
        }

        #endregion
    }
}
