using System.Collections.Generic;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Settings.KeyboardShortcuts
{
    /// <summary>
    /// Menu shortcut.
    /// </summary>
    [XmlRoot("MenuShortcut")]
    public class MenuShortcut : Shortcut
    {
        public MenuShortcut()
        {
        }

        /// <summary>
        /// Shares Id and KeyCombos with Shortcut. Only the type differs, so visitors can treat menu
        /// entries apart.
        /// </summary>
        public MenuShortcut(string id, List<KeyCombo> keyCombos)
            : base(id, keyCombos)
        {
        }

        /// <summary>
        /// Retrieve the result of the passed visitor
        /// </summary>
        /// <typeparam name="T">Result type</typeparam>
        /// <param name="visitor">Result computor</param>
        public override T Accept<T>(IKeyboardShortcutsVisitor<T> visitor)
        {
            // This override is needed so the Visit overload for MenuShortcut is chosen instead of
            // the one for Shortcut.
            return visitor.Visit(this);
        }
    }
}
