/*
 * Loads the feedback settings the user interface works with and writes them back. The constructor
 * first reads the embedded default XML. If the user file exists, its contents replace those
 * defaults; if reading it throws, the error is logged and the defaults stay. FromXml turns the XML
 * objects into one FeedbacksSettings instance, which lives as long as the model. Save merges new
 * values into that instance and then serializes all of it to the user file, so threshold text
 * makes a round trip through ParseOptional and FormatOptional.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using FENLAVIK.Util.Config;
using FENLAVIK.Util.Log;
using FENLAVIK.Util.Xml;
using XmlDataLinkWarningSetting = FENLAVIK.Xml.Model.Settings.Feedbacks.DataLinkWarningSetting;
using XmlFeedbacksSettings = FENLAVIK.Xml.Model.Settings.Feedbacks.FeedbacksSettings;

namespace FENLAVIK.UI.Model.Settings.Feedbacks {
    /// <summary>
    /// Reads the user's feedback settings file, or the embedded defaults when there is none, and
    /// writes the whole settings back on Save.
    /// </summary>
    public class FeedbacksSettingsModel : IFeedbacksSettingsModel {
        private static ILogger Logger = LogRepository.Instance["Core"];

        private readonly FeedbacksSettings settings;

        public IFeedbacksSettings Settings => settings;

        public FeedbacksSettingsModel() {
            XmlFeedbacksSettings xmlSettings;
            using (Stream stream = DradaZa.ResourceHelper.GetEmbeddedResourceAsStream(DradaZa.ResourcePaths.FEEDBACKS_SETTINGS_XML)) {
                xmlSettings = XmlHelper.CreateObjectFromStream<XmlFeedbacksSettings>(stream);
            }

            if (File.Exists(Defaults.SETTINGS_FEEDBACKS_FILE_PATH)) {
                try {
                    // The ?? keeps the defaults when the user file deserializes to null.
                    xmlSettings = XmlHelper.CreateObjectFromFile<XmlFeedbacksSettings>(Defaults.SETTINGS_FEEDBACKS_FILE_PATH) ?? xmlSettings;
                } catch (Exception ex) {
                    // An unreadable user file leaves the defaults in use; the next Save rewrites it.
                    Logger.LogError("{0}:{1}:Error reading {2}. {3}", nameof(FeedbacksSettingsModel), "ctor", Defaults.SETTINGS_FEEDBACKS_FILE_PATH, ex.ToString());
                }
            }

            // Defaults are read first, so a missing, empty or unreadable user file still yields
            // complete settings.
            settings = FromXml(xmlSettings);
        }

        /// <summary>
        /// Applies the new values to the current settings, then writes them to the user file.
        /// </summary>
        public void Save(IFeedbacksSettings newSettings) {
            // Values are merged into the existing instance rather than replacing it, so holders of
            // Settings see them. A null newSettings changes nothing, but the current values are
            // still written below, as they are when nothing differs.
            settings.ReplaceAll(newSettings);

            // Creating the folder first lets the first Save succeed on a machine where the
            // settings folder does not exist yet.
            string dir = Path.GetDirectoryName(Defaults.SETTINGS_FEEDBACKS_FILE_PATH);
            if (!Directory.Exists(dir)) {
                Directory.CreateDirectory(dir);
            }
            XmlHelper.CreateXML(ToXml(settings), Defaults.SETTINGS_FEEDBACKS_FILE_PATH);
        }

        private static FeedbacksSettings FromXml(XmlFeedbacksSettings xml) {
            // Null entries are dropped and null strings become empty. Entries are ordered by
            // DataId, and OrderBy is stable, so entries with equal DataId keep their file order.
            // For example, ids 7, 2, 7 load as 2, 7, 7.
            var warnings = (xml?.DataLinkWarnings ?? new XmlDataLinkWarningSetting[0])
                .Where(w => w != null)
                .Select(w => new DataLinkWarningSetting(w.DataId, w.Enabled, ParseOptional(w.MinWarning), ParseOptional(w.MaxWarning),
                    w.Name ?? string.Empty, w.Unit ?? string.Empty, w.Category ?? string.Empty))
                .OrderBy(w => w.DataId)
                .ToArray();

            // A null root gives a delay of 0 and no warnings.
            return new FeedbacksSettings(xml?.Delay ?? 0, warnings);
        }

        private static XmlFeedbacksSettings ToXml(IFeedbacksSettings feedbacksSettings) {
            return new XmlFeedbacksSettings {
                Delay = feedbacksSettings.Delay,
                DataLinkWarnings = feedbacksSettings.DataLinkWarnings.Select(w => new XmlDataLinkWarningSetting {
                    DataId = w.DataId,
                    Enabled = w.Enabled,
                    MinWarning = FormatOptional(w.MinWarning),
                    MaxWarning = FormatOptional(w.MaxWarning),
                    Name = w.Name,
                    Unit = w.Unit,
                    Category = w.Category
                }).ToArray()
            };
        }

        /// <summary>
        /// The file keeps thresholds as invariant text; blank or unreadable text means no bound.
        /// </summary>
        private static float? ParseOptional(string text) {
            // Surrounding spaces are ignored, so " 12.5 " gives 12.5. Null, blank or "12,5" fails
            // under the invariant culture without thousands separators and gives null, meaning no
            // bound.
            if (float.TryParse(text?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) {
                return value;
            }
            return null;
        }

        private static string FormatOptional(float? value) {
            // "R" writes the float so that ParseOptional reads back the same value. A missing
            // bound stays null.
            return value.HasValue ? value.Value.ToString("R", CultureInfo.InvariantCulture) : null;
        }
    }
}
