/*
 * Lets a keyboard-shortcut settings object pass itself to the matching overload of an
 * IKeyboardShortcutsVisitor.
 */
namespace FENLAVIK.Xml.Model.Settings.KeyboardShortcuts
{
    public interface IKeyboardShortcutsVisitee
    {
        T Accept<T>(IKeyboardShortcutsVisitor<T> visitor);
    }
}
