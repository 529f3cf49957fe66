/*
 * Pairs a shortcut with the event handler it triggers and gives the pair value equality, so two
 * pairs built from equal shortcuts and equal handlers count as the same entry.
 */
using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;
using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.Shortcuts
{
    /// <summary>
    /// This class represents a shortcut in combination with an event handler for the shortcut.
    /// </summary>
    internal class ShortcutHandlerPair : IEquatable<ShortcutHandlerPair>
    {
        public IShortcut Shortcut { get; private set; }

        public EventHandler<IShortcut> Handler { get; private set; }

        public ShortcutHandlerPair(IShortcut shortcut, EventHandler<IShortcut> handler)
        {
            Shortcut = shortcut;
            Handler = handler;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ShortcutHandlerPair);
        }

        public bool Equals(ShortcutHandlerPair other)
        {
            // Default comparers let either field be null without throwing; delegate equality
            // matches on the same target and method, not on reference identity.
            return other != null &&
                   EqualityComparer<IShortcut>.Default.Equals(Shortcut, other.Shortcut) &&
                   EqualityComparer<EventHandler<IShortcut>>.Default.Equals(Handler, other.Handler);
        }

        public override int GetHashCode()
        {
            int hashCode = -40216418;
            // Hashes exactly the two fields Equals compares, so equal pairs always produce equal
            // hash codes; a null field contributes zero.
            hashCode = hashCode * -1521134295 + EqualityComparer<IShortcut>.Default.GetHashCode(Shortcut);
            hashCode = hashCode * -1521134295 + EqualityComparer<EventHandler<IShortcut>>.Default.GetHashCode(Handler);
            return hashCode;
        }
    }
}
