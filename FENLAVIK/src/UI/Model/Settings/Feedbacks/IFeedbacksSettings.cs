/*
 * Feedback settings: a delay value, the data link warning entries and a change event. ReplaceAll
 * takes another settings object and returns a bool.
 */
using System;

namespace FENLAVIK.UI.Model.Settings.Feedbacks {
    public interface IFeedbacksSettings {
        event EventHandler SettingsChanged;

        int Delay { get; }
        DataLinkWarningSetting[] DataLinkWarnings { get; }
        bool ReplaceAll(IFeedbacksSettings feedbacksSettings);
    }
}
