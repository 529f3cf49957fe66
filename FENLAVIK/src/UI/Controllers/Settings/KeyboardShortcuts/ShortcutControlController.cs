/*
 * Controls one ordinary shortcut row, where the user types key combinations into a text box and
 * then confirms or cancels them. Key presses build the combination list on the Shortcut property.
 * Confirming checks that list against the model's shortcuts and then its menu shortcuts and asks
 * about the first clash found; if the user accepts, the clashing bindings are cleared and the
 * result is stored. Cancelling or declining reloads the stored shortcut. All four subscriptions
 * are removed when the view is disposed.
 */
using System;
using System.Windows.Forms;
using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;
using FENLAVIK.UI.Views.Settings;
using System.Linq;

namespace FENLAVIK.UI.Controllers.Settings.KeyboardShortcuts
{
    public class ShortcutControlController : AbstractShortcutControlController
    {
        public IShortcutControl View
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
        protected IShortcut Shortcut
        {
            get;
            private set;
        }

        public ShortcutControlController(IShortcutControl view, IKeyboardShortcuts model, string id) : base(view)
        {
            View = view;
            Model = model;

            Shortcut = Model.GetShortcut(id);

            UpdateView(Shortcut);

            Model.ShortcutReplaced += OnModelShortcutReplaced;
            View.TextBoxKeyDown += OnViewShortcutKeyDown;
            View.Assign += OnViewAssign;
            View.Disposed += OnViewDisposed;
        }

        private void OnViewDisposed(object sender, EventArgs e)
        {
            Model.ShortcutReplaced -= OnModelShortcutReplaced;
            View.TextBoxKeyDown -= OnViewShortcutKeyDown;
            View.Assign -= OnViewAssign;
            View.Disposed -= OnViewDisposed;
        }

        private void OnModelShortcutReplaced(object sender, Tuple<IShortcut, IShortcut> e)
        {
            // Reacts to model replacements for this shortcut's id, including clears made by other
            // rows that won a conflict.
            if (e.Item2.Id == Shortcut.Id)
            {
                Shortcut = e.Item2;
                UpdateViewText(Shortcut);
            }
        }

        private void UpdateView(IShortcut shortcut)
        {
            View.SetShortcutName(shortcut.Name);
            UpdateViewText(Shortcut);
        }

        /// <summary>
        /// The edit box gets the raw label, which may be empty, while the display text shows
        /// UNDEFINED in that case.
        /// </summary>
        private void UpdateViewText(IShortcut shortcut)
        {
            var label = GetShortcutKeyCombo(shortcut);

            View.SetShortcutEditText(label);
            View.SetShortcutDisplayText(string.IsNullOrEmpty(label) ? UNDEFINED : label);
        }

        /// <summary>
        /// doAssignment comes from the view; false skips the conflict checks and goes straight to
        /// reloading the stored shortcut.
        /// </summary>
        private void OnViewAssign(object sender, bool doAssignment)
        {
            if (doAssignment)
            {
                IShortcut shortcutToClear = null;
                foreach (var shortcut in Model.GetShortcuts())
                {
                    if (Shortcut.ConflictsWith(shortcut))
                    {
                        // Show a pop up window alerting the user that they are replacing the current shortcut binding
                        shortcutToClear = shortcut;
                        doAssignment = View.DialogBuilder.ShowQuestion(string.Format(Q_TEXT_FORMAT, shortcut.Name, shortcut.Id), Q_TITLE, false) == DialogResult.Yes;
                        break;
                    }
                }
                IMenuShortcut menuShortcutToClear = null;
                foreach (var menuShortcut in Model.GetMenuShortcuts())
                {
                    // Checking doAssignment here stops the menu shortcut search, and its question,
                    // once a clash with a shortcut was declined.
                    if (doAssignment && Shortcut.ConflictsWith(menuShortcut))
                    {
                        // Show a pop up window alerting the user that they are replacing the current shortcut binding
                        menuShortcutToClear = menuShortcut;
                        doAssignment = View.DialogBuilder.ShowQuestion(string.Format(Q_TEXT_FORMAT, menuShortcut.Name, menuShortcut.Id), Q_TITLE, false) == DialogResult.Yes;
                        break;
                    }
                }
                if (doAssignment && shortcutToClear != null)
                {
                    Model.Replace(shortcutToClear.ClearKeyCombos());
                }
                if (doAssignment && menuShortcutToClear != null)
                {
                    Model.Replace(menuShortcutToClear.ClearKeyCombos());
                }
            }
            if (doAssignment)
            {
                Model.Replace(Shortcut);
            }
            else
            {
                // Reloading from the model drops the keys typed since the last stored value.
                Shortcut = Model.GetShortcut(Shortcut.Id);
            }
            UpdateViewText(Shortcut);
        }

        private void OnViewShortcutKeyDown(object sender, KeyEventArgs e)
        {
            // Suppressing the key press keeps the text box from inserting the typed character; its
            // text is set only through UpdateViewText.
            e.SuppressKeyPress = true;

            if (e.KeyCode == Keys.Back)
            {
                if (Shortcut.GetKeyCombos().Count() > 0)
                {
                    // Backspace removes the last combination, so a two-stroke shortcut goes back
                    // to its first stroke; on an empty list it does nothing.
                    Shortcut = Shortcut.RemoveKeyComboAt(Shortcut.GetKeyCombos().Count() - 1);
                }
            }
            else
            {
                if (e.Alt || e.Control || e.Shift)
                {
                    // A modifier pressed alone (Control, Alt as Keys.Menu, or Shift) adds nothing;
                    // the combination is recorded with the next non-modifier key.
                    if (e.KeyCode != Keys.ControlKey && e.KeyCode != Keys.Menu && e.KeyCode != Keys.ShiftKey)
                    {
                        // A new modified combination starts over once two are stored: with Ctrl+K,
                        // Ctrl+D stored, pressing Ctrl+S leaves just Ctrl+S, while with only
                        // Ctrl+K stored it gives Ctrl+K, Ctrl+S.
                        if (Shortcut.GetKeyCombos().Count() >= 2)
                        {
                            Shortcut = Shortcut.ClearKeyCombos();
                        }
                        Shortcut = Shortcut.AddKeyCombo(e.Control, e.Alt, e.Shift, e.KeyValue);
                    }
                }
                else if (Shortcut.GetKeyCombos().Count() == 1 && e.KeyCode != Keys.ControlKey && e.KeyCode != Keys.Menu && e.KeyCode != Keys.ShiftKey)
                {
                    // If only one key is selected
                    Shortcut = Shortcut.AddKeyCombo(false, false, false, e.KeyValue);
                }
            }
            // A key with no modifier is accepted only as the second stroke after exactly one
            // stored combination, as in Ctrl+K then C; with zero or two stored it is ignored, and
            // the view is refreshed either way.
            UpdateViewText(Shortcut);
        }
    }
}
