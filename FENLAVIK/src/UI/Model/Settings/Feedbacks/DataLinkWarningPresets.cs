using System;
using System.Collections.Generic;
using System.Linq;
using FENLAVIK.Models.Data.DataLink;

namespace FENLAVIK.UI.Model.Settings.Feedbacks {
    /// <summary>
    /// The "typical" warning thresholds offered on the warnings page, and helpers to compare
    /// settings against them.
    /// </summary>
    public static class DataLinkWarningPresets {
        /// <summary>
        /// One typical threshold pair and the names its data link is known under.
        /// </summary>
        public class DataLinkWarningPreset {
            public ushort DataId { get; private set; }
            public float? MinWarning { get; private set; }
            public float? MaxWarning { get; private set; }
            public string[] ExpectedNames { get; private set; }

            public DataLinkWarningPreset(ushort dataId, float? minWarning, float? maxWarning, params string[] expectedNames) {
                DataId = dataId;
                MinWarning = minWarning;
                MaxWarning = maxWarning;
                ExpectedNames = expectedNames ?? new string[0];
            }
        }

        /// <summary>
        /// Injector duty above 85 %, coolant above 105 °C, intake air above 60 °C, battery outside
        /// 11.5 to 15.5 V. The ids are those the live dash defaults expect for the same channels.
        /// </summary>
        public static IEnumerable<DataLinkWarningPreset> TypicalSettings { get; } = new[] {
            new DataLinkWarningPreset(4, null, 85f, "Injector duty", "Inj. Duty"),
            new DataLinkWarningPreset(14, null, 105f, "Coolant temperature", "Coolant Temp."),
            new DataLinkWarningPreset(16, null, 60f, "Intake Air Temperature", "Intake Air Temp."),
            new DataLinkWarningPreset(18, 11.5f, 15.5f, "Battery Voltage", "Battery Volts")
        };

        /// <summary>
        /// True when the setting's id has a preset and both thresholds equal it; Enabled is not
        /// compared.
        /// </summary>
        public static bool IsTypical(DataLinkWarningSetting setting) {
            if (setting == null) {
                return false;
            }

            var preset = TypicalSettings.FirstOrDefault(p => p.DataId == setting.DataId);
            return preset != null
                && SameThreshold(preset.MinWarning, setting.MinWarning)
                && SameThreshold(preset.MaxWarning, setting.MaxWarning);
        }

        /// <summary>
        /// True when the data link's name matches one of the preset's names once spaces and
        /// punctuation are dropped ("Coolant Temp" matches "Coolant temperature"). Ids without a
        /// preset expect nothing, so any data link passes.
        /// </summary>
        public static bool LooksLikeExpectedDataLink(ushort dataId, DataLinkModel dataLink) {
            var preset = TypicalSettings.FirstOrDefault(p => p.DataId == dataId);
            if (preset == null) {
                return true;
            }

            string name = Normalize(dataLink?.Name);
            if (name.Length == 0) {
                return false;
            }

            return preset.ExpectedNames.Select(Normalize).Any(expected => expected.Length > 0
                && (name.Contains(expected) || expected.Contains(name)));
        }

        /// <summary>
        /// Keys the settings by DataId; null entries are skipped and a repeated id keeps the last.
        /// </summary>
        public static Dictionary<ushort, DataLinkWarningSetting> ToDictionary(IEnumerable<DataLinkWarningSetting> settings) {
            var result = new Dictionary<ushort, DataLinkWarningSetting>();
            foreach (var setting in settings ?? Enumerable.Empty<DataLinkWarningSetting>()) {
                if (setting != null) {
                    result[setting.DataId] = setting;
                }
            }
            return result;
        }

        private static bool SameThreshold(float? preset, float? value) {
            if (preset.HasValue != value.HasValue) {
                return false;
            }
            // Thresholds pass through text in the page and the file, so a tiny difference still
            // counts as the same value.
            return !preset.HasValue || Math.Abs(preset.Value - value.Value) < 1e-4f;
        }

        private static string Normalize(string value) {
            return new string((value ?? string.Empty).Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();
        }
    }
}
