/*
 * Menu shortcut editing. Each edit returns an IMenuShortcut, so calls can be chained, and unlike
 * IShortcut it can assign combos from a params array.
 */
namespace FENLAVIK.UI.Model.Settings.KeyboardShortcuts {
    public interface IMenuShortcut : IBasicShortcut, IKeyboardShortcutsVisitee {
        IMenuShortcut RemoveKeyComboAt(int index);
        IMenuShortcut ClearKeyCombos();
        IMenuShortcut AddKeyCombo(bool ctrl, bool alt, bool shift, int keyValue);
        IMenuShortcut AssignKeyCombos(params IKeyCombo[] keyCombo);

        IMenuShortcut Load(IMenuShortcut localObject);
    }
}
