/*
 * Each shortcut type accepts a visitor and returns the visitor's result of type T.
 */
namespace FENLAVIK.UI.Model.Settings.KeyboardShortcuts {
    public interface IKeyboardShortcutsVisitee {
        T Accept<T>(IKeyboardShortcutsVisitor<T> visitor);
    }
}
