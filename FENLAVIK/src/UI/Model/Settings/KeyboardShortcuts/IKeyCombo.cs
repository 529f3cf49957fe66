/*
 * One key combination: three modifier flags and an integer key value.
 */
namespace FENLAVIK.UI.Model.Settings.KeyboardShortcuts {
    public interface IKeyCombo : IKeyboardShortcutsVisitee {
        bool Control { get; }
        bool Alt { get; }
        bool Shift { get; }
        int KeyValue { get; }
    }
}
