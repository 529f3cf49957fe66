/*
 * A visitor with one overload for each keyboard-shortcut model class: settings, shortcut, menu
 * shortcut, key combo and group. The interface with no type parameter fixes the result type to
 * object, for visitors that need no typed result.
 */
namespace FENLAVIK.Xml.Model.Settings.KeyboardShortcuts
{
    public interface IKeyboardShortcutsVisitor<out T>
    {
        T Visit(KeyboardShortcutsSettings obj);
        T Visit(Shortcut obj);
        T Visit(MenuShortcut obj);
        T Visit(KeyCombo obj);
        T Visit(Group obj);
    }

    public interface IKeyboardShortcutsVisitor : IKeyboardShortcutsVisitor<object>
    {
    }
}
