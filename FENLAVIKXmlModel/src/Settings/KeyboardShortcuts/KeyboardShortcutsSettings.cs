using System.Collections.Generic;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Settings.KeyboardShortcuts
{
    /// <summary>
    /// Keyboard shortcuts settings.
    /// </summary>
    [XmlRoot("KeyboardShortcutsSettings")]
    public class KeyboardShortcutsSettings : IKeyboardShortcutsVisitee
    {
        /// <summary>
        /// Gets or sets the groups.
        /// </summary>
        /// <value>The groups.</value>
        [XmlArray("Groups")]
        [XmlArrayItem(typeof(Group))]
        public List<Group> Groups { get; set; }

        /// <summary>
        /// Gets or sets the shortcuts.
        /// </summary>
        /// <value>The shortcuts.</value>
        [XmlArray("Shortcuts")]
        [XmlArrayItem(typeof(Shortcut))]
        public List<Shortcut> Shortcuts { get; set; }
        /// <summary>
        /// Gets or sets the menu shortcuts.
        /// </summary>
        /// <value>The menu shortcuts.</value>
        [XmlArray("MenuShortcuts")]
        [XmlArrayItem(typeof(MenuShortcut))]
        public List<MenuShortcut> MenuShortcuts { get; set; }

        public KeyboardShortcutsSettings()
        {
        }

        /// <summary>
        /// The lists are stored as given, not copied, so later changes by the caller show through.
        /// </summary>
        public KeyboardShortcutsSettings(List<Group> groups, List<Shortcut> shortcuts, List<MenuShortcut> menuShortcuts)
        {
            Groups = groups;
            Shortcuts = shortcuts;
            MenuShortcuts = menuShortcuts;
        }

        /// <summary>
        /// Retrieve the result of the passed visitor
        /// </summary>
        /// <typeparam name="T">Result type</typeparam>
        /// <param name="visitor">Result computor</param>
        public virtual T Accept<T>(IKeyboardShortcutsVisitor<T> visitor)
        {
            // Visit picks the overload for the settings root. Visitors walk Groups, Shortcuts and
            // MenuShortcuts themselves.
            return visitor.Visit(this);
        }
    }
}
