using System;

namespace FENLAVIK.UI.Model.Settings.KeyboardShortcuts
{
    /// <summary>
    /// Represents a sequence of keys that are intended to be pushed simultaneously. For example:
    /// Control, Alt, and Shift + Some Character.
    /// </summary>
    /// <remarks>
    /// A "key combo" or "key combination" is generally combined with several other "key combos" to form a shortcut. The
    /// other "key combos" are designed to be pushed one after another to complete a shortcut. 
    /// </remarks>
    public class KeyCombo : IKeyCombo, IKeyboardShortcutsVisitee, IEquatable<KeyCombo>
    {
        #region Properties

        /// <summary>
        /// Indicates whether or not the Control key was pressed along with the key.
        /// </summary>
        public bool Control { get; private set; }

        /// <summary>
        /// Indicates whether or not the Alt key was pressed along with the key.
        /// </summary>
        public bool Alt { get; private set; }

        /// <summary>
        /// Indicates whether or not the Shift key was pressed along with the key.
        /// </summary>
        public bool Shift { get; private set; }

        /// <summary>
        /// The integer representation of a System.Windows.Forms.Keys value that can be
        /// cast to one of the enumerations.
        /// </summary>
        public int KeyValue { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for when all values needed for a key combination are specified. The
        /// options are: Control, Alt, Shift, and a key.
        /// </summary>
        /// <param name="control">True indicates the key included the "Control" key.</param>
        /// <param name="alt">True indicates the key included the "Alt" key.</param>
        /// <param name="shift">True indicates the key included the "Shift" key.</param>
        /// <param name="keyValue">
        /// The integer representation of a System.Windows.Forms.Keys value that can be
        /// cast to one of the enumerations.
        /// </param>
        public KeyCombo(bool control, bool alt, bool shift, int keyValue)
        {
            // Values are stored as given; KeyValue is not checked against the Keys enumeration.
            Control = control;
            Alt = alt;
            Shift = shift;
            // Modifiers are kept apart from KeyValue, so a KeyValue carrying the Keys modifier
            // bits forms a different combo than the same key with the matching flag set.
            KeyValue = keyValue;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Determines if this key combo equals another one. Two key combos are equal when their
        /// control, alt, shift, and key definitions are all identical.
        /// </summary>
        /// <param name="obj">The object to check for it's equality to this key combo.</param>
        /// <returns>
        /// True if this key combo and the object are equal. Otherwise false is returned.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Only KeyCombo instances compare equal; another IKeyCombo implementation with
            // identical values gives false.
            return Equals(obj as KeyCombo);
        }

        /// <summary>
        /// Determines if this key combo equals another one. Two key combos are equal when their
        /// control, alt, shift, and key definitions are all identical.
        /// </summary>
        /// <param name="other">The other key combo to check for it's equality to this key combo.</param>
        /// <returns>
        /// True if this key combo and the object are equal. Otherwise false is returned.
        /// </returns>
        public bool Equals(KeyCombo other)
        {
            // All four parts must match, so Ctrl+K and Ctrl+Shift+K are different combos.
            return other != null && Control.Equals(other.Control) && Alt.Equals(other.Alt) && Shift.Equals(other.Shift) &&
                    KeyValue.Equals(other.KeyValue);
        }

        #endregion

        #region Technical Stuff

        /// <summary>
        /// Provides a hash code for this key combination.
        /// </summary>
        /// <returns>An integer representing a hash code for this key combination object.</returns>
        public override int GetHashCode()
        {
            int hashCode = -1986744814;

            // Mixes the same four fields Equals compares, one per step; overflow wraps in the
            // default unchecked context.
            hashCode = hashCode * -1521134295 + Control.GetHashCode();
            hashCode = hashCode * -1521134295 + Alt.GetHashCode();
            hashCode = hashCode * -1521134295 + Shift.GetHashCode();
            hashCode = hashCode * -1521134295 + KeyValue.GetHashCode();

            return hashCode;
        }

        #endregion

        #region Visitor

        public virtual T Accept<T>(IKeyboardShortcutsVisitor<T> visitor)
        {
            // Calls the visitor's KeyCombo overload, since this has static type KeyCombo here; a
            // null visitor throws NullReferenceException.
            return visitor.Visit(this);
        }

        #endregion
    }
}
