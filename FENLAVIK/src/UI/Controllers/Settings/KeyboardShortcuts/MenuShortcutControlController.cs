/*
 * Controls one menu shortcut row, where the user picks a key combination from a list of valid
 * options. The constructor reads the shortcut from the shared KeyboardShortcuts model, builds one
 * label per valid combination and fills the view. Choosing an option proposes that single
 * combination and asks about the first clashing menu shortcut and the first clashing shortcut. If
 * the user accepts, it clears those and stores the result in the model. The model's replace event
 * keeps the displayed text current when another controller changes this shortcut.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;
using FENLAVIK.UI.Views.Settings;
using System.Linq;

namespace FENLAVIK.UI.Controllers.Settings.KeyboardShortcuts
{
    public class MenuShortcutControlController : AbstractShortcutControlController
    {
        public IMenuShortcutControl View
        {
            get;
            private set;
        }
        public IKeyboardShortcuts Model
        {
            get;
            private set;
        }

        protected override IBasicShortcut BasicShortcut
        {
            get
            {
                return Shortcut;
            }
        }

        protected IMenuShortcut Shortcut
        {
            get;
            private set;
        }

        /// <summary>
        /// ValidKeyCombos and ValidKeyCombosLabels share one order, so the option index the view
        /// reports in Assign maps straight to ValidKeyCombos[index].
        /// </summary>
        private IList<IKeyCombo> ValidKeyCombos
        {
            get;
            set;
        }
        private IList<string> ValidKeyCombosLabels
        {
            get;
            set;
        }

        public MenuShortcutControlController(IMenuShortcutControl view, IKeyboardShortcuts model, string id) : base(view)
        {
            View = view;
            Model = model;

            Shortcut = Model.GetMenuShortcut(id);
            ValidKeyCombos = Shortcut.ValidMenuKeyCombos();
            ValidKeyCombosLabels = new List<string>();
            foreach (var combo in ValidKeyCombos)
            {
                // Each option is labelled by formatting a one-element list, which gives the same
                // text a shortcut bound to only that combination would show.
                ValidKeyCombosLabels.Add(GetShortcutKeyCombo(new IKeyCombo[] { combo }));
            }
            View.SetShortcutName(Shortcut.Name);
            View.SetShortcutOptions(ValidKeyCombosLabels.ToArray());
            View.SetShortcutDisplayText(GetShortcutKeyCombo(Shortcut));

            Model.MenuShortcutReplaced += OnModelMenuShortcutReplaced;
            View.Assign += OnViewAssign;
        }

        private void OnModelMenuShortcutReplaced(object sender, Tuple<IMenuShortcut, IMenuShortcut> e)
        {
            // Item2 is the replacing shortcut; matching on its id picks up changes made through
            // the model, such as another row clearing this shortcut's keys after a conflict.
            if (e.Item2.Id == Shortcut.Id)
            {
                Shortcut = e.Item2;
                View.SetShortcutDisplayText(GetShortcutKeyCombo(Shortcut));
            }
        }

        private void OnViewAssign(object sender, int index)
        {
            // Shortcut changes before any question is asked; if the user declines, the else branch
            // below reloads it from the model and discards the proposed combination.
            Shortcut = Shortcut.AssignKeyCombos(new IKeyCombo[] { ValidKeyCombos[index] });
            var doAssignment = true;
            if (doAssignment)
            {
                IMenuShortcut menuShortcutToClear = null;
                foreach (var menuShortcut in Model.GetMenuShortcuts())
                {
                    if (Shortcut.ConflictsWith(menuShortcut))
                    {
                        // Show a pop up window alerting the user that they are replacing the current shortcut binding
                        menuShortcutToClear = menuShortcut;
                        doAssignment = View.DialogBuilder.ShowQuestion(string.Format(Q_TEXT_FORMAT, menuShortcut.Name, menuShortcut.Id), Q_TITLE, false) == DialogResult.Yes;
                        break;
                    }
                }
                IShortcut shortcutToClear = null;
                foreach (var shortcut in Model.GetShortcuts())
                {
                    if (Shortcut.ConflictsWith(shortcut))
                    {
                        // Show a pop up window alerting the user that they are replacing the current shortcut binding
                        shortcutToClear = shortcut;
                        // The && means no second question appears once the first was declined, and
                        // a decline on either question cancels the whole assignment.
                        doAssignment = doAssignment && View.DialogBuilder.ShowQuestion(string.Format(Q_TEXT_FORMAT, shortcut.Name, shortcut.Id), Q_TITLE, false) == DialogResult.Yes;
                        break;
                    }
                }
                // Conflicting bindings are cleared only when the whole assignment goes ahead; for
                // example, accepting a clash with one menu shortcut empties that shortcut's
                // combinations before this one is stored.
                if (doAssignment && menuShortcutToClear != null)
                {
                    Model.Replace(menuShortcutToClear.ClearKeyCombos());
                }
                if (doAssignment && shortcutToClear != null)
                {
                    Model.Replace(shortcutToClear.ClearKeyCombos());
                }
            }
            if (doAssignment)
            {
                Model.Replace(Shortcut);
            }
            else
            {
                Shortcut = Model.GetMenuShortcut(Shortcut.Id);
            }

            View.SetShortcutDisplayText(GetShortcutKeyCombo(Shortcut));
        }

        private void OnViewShortcutKeyDown(object sender, KeyEventArgs e)
        {
            // Add the key to the keys to check and tell the menu shortcut view controller to display them
            Shortcut = Shortcut.AddKeyCombo(false, false, false, e.KeyValue);
            View.SetShortcutDisplayText(GetShortcutKeyCombo(Shortcut));
        }

        /// <summary>
        /// Null or empty text from the base formatting is shown as UNDEFINED, so rows and options
        /// without keys never display blank.
        /// </summary>
        public override string GetShortcutKeyCombo(IList<IKeyCombo> list)
        {
            var combo = base.GetShortcutKeyCombo(list);
            if (!string.IsNullOrEmpty(combo))
            {
                return combo;
            }
            else
            {
                return UNDEFINED;
            }
        }
    }
}
