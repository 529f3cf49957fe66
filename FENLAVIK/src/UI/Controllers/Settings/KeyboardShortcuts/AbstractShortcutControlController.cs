/*
 * Base for controllers of a single shortcut entry: it formats key combos as readable text and
 * shows or hides its view using a group filter and a name filter. Subclasses supply the shortcut
 * through BasicShortcut. FilterByName and FilterByGroupId each store one criterion and then
 * reapply both through Filter, so the other criterion is kept. Key text uses the Win32
 * MapVirtualKey call for printable keys and falls back to KeysConverter names when no printable
 * character is available, including under Mono.
 */
using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;
using FENLAVIK.UI.Views.Generic;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace FENLAVIK.UI.Controllers.Settings.KeyboardShortcuts
{
    public abstract class AbstractShortcutControlController
    {
        public static readonly string UNDEFINED = "Undefined";
        protected static readonly string Q_TITLE = "Duplicate found. Allow shortcut change?";
        /// <summary>
        /// The doubled braces inside the interpolated string leave a literal {0} placeholder.
        /// Formatting with "Save" gives: The current value is already used for "Save". Would you
        /// like to set "Save" to Undefined?
        /// </summary>
        protected static readonly string Q_TEXT_FORMAT = $"The current value is already used for \"{{0}}\".\nWould you like to set \"{{0}}\" to {UNDEFINED}?";

        [DllImport("user32.dll")]
        private static extern uint MapVirtualKey(uint uCode, uint uMapType);
        /// <summary>
        /// The MapVirtualKey mode that turns a virtual-key code into its unshifted character, or 0
        /// when there is none.
        /// </summary>
        const uint MAPVK_VK_TO_CHAR = 2;

        protected abstract IBasicShortcut BasicShortcut { get; }
        protected IVisibilityChangeableView BasicView { get; private set; }

        public AbstractShortcutControlController(IVisibilityChangeableView basicView)
        {
            this.BasicView = basicView;
        }
        public string GetShortcutKeyCombo(IBasicShortcut shortcut)
        {
            return GetShortcutKeyCombo(shortcut.GetKeyCombos());
        }
        public string GetShortcutKeyCombo(params IKeyCombo[] keyCombos)
        {
            return GetShortcutKeyCombo(keyCombos?.ToList());
        }
        /// <summary>
        /// Each combo is written as its modifiers in a fixed Control, Alt, Shift order, then its
        /// key, with combos joined by ", ". For example, Control and Shift with KeyValue 83 gives
        /// "Control + Shift + S" on Windows. Null or empty input gives an empty string.
        /// </summary>
        public virtual string GetShortcutKeyCombo(IList<IKeyCombo> keyCombos)
        {
            string text = string.Empty;

            if (keyCombos != null && keyCombos.Count > 0)
            {
                KeysConverter keysConverter = new KeysConverter();
                for (int i = 0; i < keyCombos.Count; i++)
                {
                    var keyCombo = keyCombos[i];

                    char displayKey = System.Type.GetType("Mono.Runtime") != null ? (char)0 : (char)MapVirtualKey((uint)keyCombo.KeyValue, MAPVK_VK_TO_CHAR); // no user32 under Mono: the key name is used

                    if (i > 0)
                    {
                        text += ", ";
                    }

                    text += keyCombo.Control ? "Control + " : "";
                    text += keyCombo.Alt ? "Alt + " : "";
                    text += keyCombo.Shift ? "Shift + " : "";
                    if (keyCombo.KeyValue == 0)
                    {
                        // This clears the whole string built so far, including earlier combos, not
                        // only this combo's modifiers.
                        text = string.Empty;
                    }
                    else if (keyCombo.KeyValue == 32)
                    {
                        // Space gets an explicit name because its mapped character is printable
                        // but shows as blank.
                        text += "Space";
                    }
                    else if (char.IsControl(displayKey))
                    {
                        // Keys with no printable character, such as function or arrow keys, or any
                        // key under Mono where displayKey is 0, are named by KeysConverter.
                        text += keysConverter.ConvertToString(keyCombo.KeyValue);
                    }
                    else
                    {
                        text += displayKey.ToString();
                    }
                }
            }

            return text;
        }
        private string SearchText { get; set; }
        private string GroupId { get; set; }

        public void FilterByName(string text)
        {
            SearchText = text;
            Filter(this.SearchText, this.GroupId);
        }
        public void FilterByGroupId(string groupId)
        {
            this.GroupId = groupId;
            Filter(this.SearchText, this.GroupId);
        }
        public virtual void Filter(string text, string groupId)
        {
            // An empty group shows every shortcut. Otherwise the group must match ignoring case,
            // so a shortcut with a null GroupId is hidden. A non-empty text then also requires the
            // name to contain it, ignoring case.
            bool visible = false;

            if (string.IsNullOrEmpty(groupId))
            {
                visible = true;
            }
            else
            {
                if (BasicShortcut.GroupId != null && BasicShortcut.GroupId.ToLower().Equals(groupId.ToLower()))
                {
                    visible = true;
                }
            }

            if (visible && !string.IsNullOrEmpty(text))
            {
                if (!BasicShortcut.Name.ToLower().Contains(text.ToLower()))
                {
                    visible = false;
                }
            }

            BasicView.SetVisible(visible);
        }
    }
}
