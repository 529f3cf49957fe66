using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Settings.KeyboardShortcuts
{
    /// <summary>
    /// Key combo.
    /// </summary>
    [XmlRoot("KeyCombo")]
    public class KeyCombo : IKeyboardShortcutsVisitee
    {
        /// <summary>
        /// Gets or sets a value indicating whether the control key has to be pressed
        /// </summary>
        /// <value><c>true</c> if control; otherwise, <c>false</c>.</value>
        [XmlAttribute("Control")]
        public bool Control { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the alt key has to be pressed
        /// </summary>
        /// <value><c>true</c> if alt; otherwise, <c>false</c>.</value>
        [XmlAttribute("Alt")]
        public bool Alt { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether the shift key has to be pressed
        /// </summary>
        /// <value><c>true</c> if shift; otherwise, <c>false</c>.</value>
        [XmlAttribute("Shift")]
        public bool Shift { get; set; }
        /// <summary>
        /// Gets or sets the key value.
        /// </summary>
        /// <value>The key value.</value>
        [XmlAttribute("KeyValue")]
        public int KeyValue { get; set; }

        public KeyCombo()
        {
        }

        /// <summary>
        /// Each modifier flag tells whether that key must be held. KeyValue is stored as a raw int
        /// and is not checked here.
        /// </summary>
        public KeyCombo(bool control, bool alt, bool shift, int keyValue)
        {
            Control = control;
            Alt = alt;
            Shift = shift;
            KeyValue = keyValue;
        }

        /// <summary>
        /// Retrieve the result of the passed visitor
        /// </summary>
        /// <typeparam name="T">Result type</typeparam>
        /// <param name="visitor">Result computor</param>
        public virtual T Accept<T>(IKeyboardShortcutsVisitor<T> visitor)
        {
            // Each KeyCombo is visited separately, so a Shortcut may be bound to several
            // combinations.
            return visitor.Visit(this);
        }
    }
}
