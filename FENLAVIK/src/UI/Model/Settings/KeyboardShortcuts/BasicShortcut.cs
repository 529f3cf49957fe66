using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.Settings.KeyboardShortcuts
{
    /// <summary>
    /// Implements the base logic expected from every keyboard shortcut.
    /// </summary>
    public abstract class BasicShortcut : IBasicShortcut, IKeyboardShortcutsVisitee, IEquatable<BasicShortcut>
    {
        #region Properties

        /// <summary>
        /// A list of sequential key combinations needed to form a shortcut.
        /// </summary>
        protected List<IKeyCombo> KeyCombos { get; set; }

        /// <summary>
        /// An unmodifiable list of key combinations needed to form the shortcut.
        /// </summary>
        protected IList<IKeyCombo> KeyCombosReadOnly { get; set; }

        public string Id { get; private set; }

        public string GroupId { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        #endregion

        #region Fields

        /// <summary>
        /// Never assigned, so it stays 0, the value of Keys.None; a key value equal to it means no
        /// key.
        /// </summary>
        protected readonly int KEYS_NONE;

        /// <summary>
        /// A pointer to which of the key combos the next key press will be matched against.
        /// This value is reset when incorrect key combos are used.
        /// </summary>
        private int currentKeyComboIndexToMatch = 0;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for initialization of a keyboard shortcut with individual parameters.
        /// </summary>
        /// <param name="id">Unique identifier for this shortcut.</param>
        /// <param name="name">Name of this shortcut that is displayed to the user.</param>
        /// <param name="description">Description of this shortcut that is displayed to the user.</param>
        /// <param name="groupId">Unique identifier of the group this shortcut belongs to.</param>
        /// <param name="keys">The individual key combinations needed to form the shortcut.</param>
        public BasicShortcut(string id, string name, string description, string groupId, IList<IKeyCombo> keys)
        {
            // Null text becomes empty so the Id.Equals call in ConflictsWith cannot throw on a
            // missing Id.
            this.Id = id ?? string.Empty;
            this.Name = name ?? string.Empty;
            this.Description = description ?? string.Empty;
            this.GroupId = groupId ?? string.Empty;

            // The given keys are copied into a list owned by this shortcut, so later changes to
            // the caller's list do not alter it; null keys leave the shortcut empty.
            this.KeyCombos = new List<IKeyCombo>();
            // The read-only view wraps the same list, so it shows every combo added afterwards.
            this.KeyCombosReadOnly = KeyCombos.AsReadOnly();

            if (keys != null)
            {
                foreach (IKeyCombo key in keys)
                {
                    this.KeyCombos.Add(key);
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Provides an unmodifiable list of the key combinations needed to form this shortcut.
        /// </summary>
        /// <returns>An unmodifiable list of key combinations.</returns>
        public IList<IKeyCombo> GetKeyCombos()
        {
            return KeyCombosReadOnly;
        }

        /// <summary>
        /// Processes a keypress if it is part of a key combo sequence.
        /// </summary>
        /// <param name="ctrl">True if the Ctrl key was pressed along with the key.</param>
        /// <param name="alt">True if the Alt key was pressed along with the key.</param>
        /// <param name="shift">True if the Shift key was pressed along with the key.</param>
        /// <param name="keyValue">The key pressed by the user.</param>
        /// <returns>
        /// True if the combination of keys that were pressed exactly match a full shortcut
        /// combination. Otherwise false is returned.
        /// </returns>
        public bool ProcessKey(bool ctrl, bool alt, bool shift, int keyValue)
        {
            IKeyCombo keyCombo = new KeyCombo(ctrl, alt, shift, keyValue);
            bool fullKeyComboMatched = false; 

            // An empty shortcut never matches, and a press whose key value is none neither
            // advances nor resets progress.
            if (KeyCombos.Count > 0 && keyValue != KEYS_NONE)
            {
                // Example with combos Ctrl+K then Ctrl+C: Ctrl+K moves the index to 1, then Ctrl+C
                // returns true and resets it to 0.
                if (KeyCombos[currentKeyComboIndexToMatch].Equals(keyCombo))
                {
                    // Check for full key sequence.
                    if ((KeyCombos.Count - 1) == currentKeyComboIndexToMatch)
                    {
                        fullKeyComboMatched = true;
                        currentKeyComboIndexToMatch = 0;
                    }
                    else
                    {
                        currentKeyComboIndexToMatch++;
                    }
                }
                else
                {
                    // A mismatch resets to the first combo without testing this press against it,
                    // so Ctrl+K, Ctrl+K, Ctrl+C does not match the Ctrl+K, Ctrl+C shortcut.
                    currentKeyComboIndexToMatch = 0;
                }
            }

            return fullKeyComboMatched;
        }

        /// <summary>
        /// Used to determine if this shortcut conflicts with another one. The shortcuts conflict when their key combos are exactly the same,
        /// position by position.
        /// </summary>
        /// <param name="other">Another shortcut with which to check for conflict.</param>
        /// <returns>True if the shortcuts conflict. Otherwise false is returned.</returns>
        public virtual bool ConflictsWith(IBasicShortcut other)
        {
            // A shortcut never conflicts with one sharing its Id, so checking against a list that
            // includes the shortcut itself reports no self-conflict.
            return other != null && !Id.Equals(other.Id) && ConflictsWith(other.GetKeyCombos());
        }

        /// <summary>
        /// Used to determine if this shortcut conflicts with a list of key combos. The key combos conflict when their key combos are exactly the same,
        /// position by position.
        /// </summary>
        /// <param name="otherKeyCombos">A list of key combos with which to check for conflict.</param>
        /// <returns>
        /// True if this shortcut and the list of key combos conflict. Otherwise false is returned.
        /// </returns>
        public virtual bool ConflictsWith(IList<IKeyCombo> otherKeyCombos)
        {
            // A null or empty list on either side means no conflict.
            bool conflictsWith = otherKeyCombos != null && KeyCombos.Count > 0 && otherKeyCombos.Count > 0;

            if (conflictsWith)
            {
                // Only positions up to the shorter length are compared, so a prefix conflicts:
                // Ctrl+K conflicts with Ctrl+K then Ctrl+C.
                for (int i = 0; conflictsWith && i < KeyCombos.Count && i < otherKeyCombos.Count; i++)
                {
                    //  The key combos don't conflict when they're different, and the key combos don't conflict when
                    //  neither shortcut has a key specified.
                    if (!KeyCombos[i].Equals(otherKeyCombos[i]) || (KeyCombos[i].KeyValue == KEYS_NONE && otherKeyCombos[i].KeyValue == KEYS_NONE))
                    {
                        conflictsWith = false;
                    }
                }
            }

            return conflictsWith;
        }

        /// <summary>
        /// Determines if this shortcut equals another one. Two shortcuts are equal when their key combos are exactly the same, 
        /// position by position.
        /// </summary>
        /// <param name="obj">The object to check for it's equality to this shortcut.</param>
        /// <returns>
        /// True if this shortcut and the object are equal. Otherwise false is returned.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Only other BasicShortcut instances can be equal; any other type, or null, gives
            // false.
            return Equals(obj as BasicShortcut);
        }

        /// <summary>
        /// Determines if this shortcut equals another one. Two shortcuts are equal when their key combos are exactly the same, 
        /// position by position.
        /// </summary>
        /// <param name="other">The other shortcut to check for it's equality to this shortcut.</param>
        /// <returns>
        /// True if this shortcut and the object are equal. Otherwise false is returned.
        /// </returns>
        public virtual bool Equals(BasicShortcut other)
        {
            // Only key combos count; Id, name, description and group are ignored.
            return other != null && Equals(other.KeyCombos);
        }

        /// <summary>
        /// Determines if the key combos of this shortcut equals the key combos of another shortcut. Two shortcuts are equal when
        /// their key combos are exactly the same, position by position.
        /// </summary>
        /// <param name="otherKeyCombos">The key combos to compare against this shortcut's key combos.</param>
        /// <returns>
        /// True if this shortcut and the object are equal. Otherwise false is returned.
        /// </returns>
        public virtual bool Equals(List<IKeyCombo> otherKeyCombos)
        {
            // Lengths must match, and two empty shortcuts are equal.
            bool shortcutsEqual = otherKeyCombos != null &&
                ((KeyCombos.Count == 0 && otherKeyCombos.Count == 0) ||
                    (KeyCombos.Count > 0 && otherKeyCombos.Count > 0 && KeyCombos.Count == otherKeyCombos.Count));

            if (shortcutsEqual && KeyCombos.Count > 0)
            {
                for (int i = 0; shortcutsEqual && i < KeyCombos.Count; i++)
                {
                    if (!KeyCombos[i].Equals(otherKeyCombos[i]))
                    {
                        shortcutsEqual = false;
                    }
                }
            }

            return shortcutsEqual;
        }

        #endregion

        #region Technical Stuff

        /// <summary>
        /// Calculates a hash code based on the key combos.
        /// </summary>
        /// <returns>An integer representing a hash code based on the key combos.</returns>
        public override int GetHashCode()
        {
            int hashCode = 1123466651;

            foreach (IKeyCombo keyCombo in KeyCombos)
            {
                // Summing one term per combo makes the hash independent of combo order, which
                // still agrees with Equals because equal sequences give equal sums; overflow wraps
                // in the default unchecked context.
                hashCode += 2108858624 * keyCombo.GetHashCode();
            }

            return hashCode;
        }

        #endregion

        #region Visitor

        public abstract T Accept<T>(IKeyboardShortcutsVisitor<T> visitor);

        #endregion
    }
}
