/*
 * A visitor with one Visit overload per concrete shortcut class; out T makes it covariant, and the
 * non-generic form fixes the result to object.
 */
namespace FENLAVIK.UI.Model.Settings.KeyboardShortcuts {
    public interface IKeyboardShortcutsVisitor<out T> {
        T Visit(KeyboardShortcuts obj);
        T Visit(Shortcut obj);
        T Visit(MenuShortcut obj);
        T Visit(KeyCombo obj);
        T Visit(Group obj);
    }

    public interface IKeyboardShortcutsVisitor : IKeyboardShortcutsVisitor<object>
    {
    }
}
