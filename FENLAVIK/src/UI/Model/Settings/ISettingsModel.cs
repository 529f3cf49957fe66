/*
 * Groups the feedback settings model and the keyboard shortcuts settings model under one settings
 * entry point.
 */
using FENLAVIK.UI.Model.Settings.Feedbacks;
using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;

namespace FENLAVIK.UI.Model.Settings {
    public interface ISettingsModel {
        IFeedbacksSettingsModel FeedbacksSettingsModel { get; }
        IKeyboardShortcutsSettingsModel KeyboardShortcutsModel { get; }
    }
}
