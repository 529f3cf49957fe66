/*
 * Holds the feedback and keyboard-shortcut settings sub-models, each created once in the
 * constructor; the setters are private and only the constructor assigns them, so the instances
 * stay fixed after construction.
 */
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Settings.Feedbacks;
using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;

namespace FENLAVIK.UI.Model.Settings
{
    public class SettingsModel : ISettingsModel
    {
        public IFeedbacksSettingsModel FeedbacksSettingsModel { get; private set; }

        public IKeyboardShortcutsSettingsModel KeyboardShortcutsModel { get; private set; }

        public SettingsModel(IApplicationModel applicationModel)
        {
            FeedbacksSettingsModel = new FeedbacksSettingsModel();
            KeyboardShortcutsModel = new KeyboardShortcutsSettingsModel();
        }
    }
}
