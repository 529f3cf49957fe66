using System.Collections.Generic;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Settings.KeyboardShortcuts
{
    /// <summary>
    /// Shortcut.
    /// </summary>
    [XmlRoot("Shortcut")]
    public class Shortcut : IKeyboardShortcutsVisitee
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [XmlAttribute("Id")]
        public string Id { get; set; }
        /// <summary>
        /// Gets or sets the group identifier.
        /// </summary>
        /// <value>The group identifier.</value>
        [XmlAttribute("GroupId")]
        public string GroupId { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [XmlAttribute("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        [XmlElement("Description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the key combos.
        /// </summary>
        /// <value>The key combos.</value>
        [XmlArray("KeyCombos")]
        [XmlArrayItem(typeof(KeyCombo))]
        public List<KeyCombo> KeyCombos { get; set; }

        public Shortcut()
        {
        }

        /// <summary>
        /// GroupId is left null here. It ties a shortcut to a Group by matching Group.Id.
        /// </summary>
        public Shortcut(string id, List<KeyCombo> keyCombos)
        {
            Id = id;
            KeyCombos = keyCombos;
        }

        /// <summary>
        /// Retrieve the result of the passed visitor
        /// </summary>
        /// <typeparam name="T">Result type</typeparam>
        /// <param name="visitor">Result computor</param>
        public virtual T Accept<T>(IKeyboardShortcutsVisitor<T> visitor)
        {
            // Virtual so that subclasses dispatch on their own type.
            return visitor.Visit(this);
        }
    }
}
