using System;
using System.Linq;

namespace FENLAVIK.UI.Model.Settings.Feedbacks {
    /// <summary>
    /// The feedback settings in use: the hold delay in seconds and the data link warnings.
    /// ReplaceAll keeps this instance, so listeners of SettingsChanged stay attached.
    /// </summary>
    public class FeedbacksSettings : IFeedbacksSettings {
        public event EventHandler SettingsChanged;

        public int Delay { get; private set; }

        public DataLinkWarningSetting[] DataLinkWarnings { get; private set; }

        public FeedbacksSettings(int delay, DataLinkWarningSetting[] dataLinkWarnings) {
            Delay = delay;
            DataLinkWarnings = dataLinkWarnings?.Where(w => w != null).ToArray() ?? new DataLinkWarningSetting[0];
        }

        /// <summary>
        /// Returns true and raises SettingsChanged only when a value differs.
        /// </summary>
        public bool ReplaceAll(IFeedbacksSettings feedbacksSettings) {
            if (feedbacksSettings == null) {
                return false;
            }

            var warnings = feedbacksSettings.DataLinkWarnings?.Where(w => w != null).ToArray() ?? new DataLinkWarningSetting[0];
            bool changed = Delay != feedbacksSettings.Delay
                || warnings.Length != DataLinkWarnings.Length
                || warnings.Where((w, i) => !SameSetting(w, DataLinkWarnings[i])).Any();

            if (changed) {
                Delay = feedbacksSettings.Delay;
                DataLinkWarnings = warnings;
                SettingsChanged?.Invoke(this, EventArgs.Empty);
            }

            return changed;
        }

        private static bool SameSetting(DataLinkWarningSetting left, DataLinkWarningSetting right) {
            return left.DataId == right.DataId
                && left.Enabled == right.Enabled
                && Nullable.Equals(left.MinWarning, right.MinWarning)
                && Nullable.Equals(left.MaxWarning, right.MaxWarning)
                && left.Name == right.Name
                && left.Unit == right.Unit
                && left.Category == right.Category;
        }
    }
}
