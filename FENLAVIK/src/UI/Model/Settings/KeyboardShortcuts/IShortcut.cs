/*
 * An editable shortcut whose combo edits return an IShortcut, so calls can be chained; it has no
 * AssignKeyCombos.
 */
namespace FENLAVIK.UI.Model.Settings.KeyboardShortcuts {
    public interface IShortcut : IBasicShortcut, IKeyboardShortcutsVisitee {
        IShortcut RemoveKeyComboAt(int index);
        IShortcut ClearKeyCombos();
        IShortcut AddKeyCombo(bool ctrl, bool alt, bool shift, int keyValue);

        IShortcut Load(IShortcut localObject);
    }
}
