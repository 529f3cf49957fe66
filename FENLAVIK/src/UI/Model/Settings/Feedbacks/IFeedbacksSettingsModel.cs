/*
 * Holds the current feedback settings and saves a settings object passed in.
 */
namespace FENLAVIK.UI.Model.Settings.Feedbacks {
    public interface IFeedbacksSettingsModel {
        IFeedbacksSettings Settings { get; }
        void Save(IFeedbacksSettings settings);
    }
}
