/*
 * Exposes the current keyboard shortcuts and saves a new set passed in.
 */
namespace FENLAVIK.UI.Model.Settings.KeyboardShortcuts {
    public interface IKeyboardShortcutsSettingsModel {
        #region Public members
        IKeyboardShortcuts KeyboardShortcuts { get; }
        void Save(IKeyboardShortcuts newKeyboardShortcuts);
        #endregion
    }
}
