/*
 * Drives a settings page of warning thresholds for each data link, plus a delay choice. Rows come
 * from merging the device's data links with the stored warning settings, keyed by DataId. Device
 * names, units and categories take precedence, and a status label shows how the two relate. The
 * three preset handlers read the rows back from the view, change them and push them back. Save is
 * the only path to the model, and it writes nothing unless every row passes validation.
 */
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Settings.Feedbacks;
using FENLAVIK.UI.Views.Settings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace FENLAVIK.UI.Controllers.Settings.Feedbacks
{
    public class FeedbacksController
    {
        /// <summary>
        /// These are the fixed choices for the delay selector; the stored delay is set on the view
        /// afterwards without being checked against this list.
        /// </summary>
        private readonly int[]
            delays = new[] { 1, 2, 3, 4, 5, 10, 15, 20, 25, 30 };

        public FeedbacksController(
            IFeedbacksSettingsPage view,
            IFeedbacksSettingsModel model,
            IApplicationModel applicationModel)
        {
            View = view;
            Model = model;
            ApplicationModel = applicationModel;
            View.EnableAllWarnings       += View_EnableAllWarnings;
            View.TypicalWarnings         += View_TypicalWarnings;
            View.DisableWarnings         += View_DisableWarnings;
            View.Disposed                += View_Disposed;

            View.SetAvailableDelays(delays);
            View.SetDelay(Model.Settings.Delay);
            View.SetWarningRows(BuildWarningRows(Model.Settings.DataLinkWarnings));
        }

        public IFeedbacksSettingsPage View
        {
            get;
            private set;
        }

        public IFeedbacksSettingsModel Model
        {
            get;
            private set;
        }

        public IApplicationModel ApplicationModel
        {
            get;
            private set;
        }

        /// <summary>
        /// When any row is invalid, this returns false and saves nothing; TryCreateSettings has
        /// already shown the message. The delay is taken from the view as is.
        /// </summary>
        public bool Save()
        {
            if (!TryCreateSettings(View.GetWarningRows(), out var dataLinkWarnings))
            {
                return false;
            }

            Model.Save(new FeedbacksSettings(View.GetDelay(), dataLinkWarnings));

            return true;
        }

        private void View_Disposed(object sender, EventArgs e)
        {
            View.EnableAllWarnings       -= View_EnableAllWarnings;
            View.TypicalWarnings         -= View_TypicalWarnings;
            View.DisableWarnings         -= View_DisableWarnings;
            View.Disposed                -= View_Disposed;
        }

        /// <summary>
        /// Enables each row whose thresholds parse and form a usable range, and leaves every other
        /// row as it was. For example, min "5" with max blank is enabled, while min "10" with max
        /// "5", or both blank, stays unchanged.
        /// </summary>
        private void View_EnableAllWarnings(object sender, EventArgs e)
        {
            var rows = View.GetWarningRows();

            foreach (var row in rows)
            {
                if (!TryParseOptional(row.MinWarning, out var min) ||
                    !TryParseOptional(row.MaxWarning, out var max))
                {
                    continue;
                }

                if (min.HasValue || max.HasValue)
                {
                    if (!min.HasValue || !max.HasValue || min.Value < max.Value)
                    {
                        row.Enabled = true;
                    }
                }
            }

            // The rows are reference objects edited in place, so the same array is pushed back to
            // refresh the view.
            View.SetWarningRows(rows);
        }

        private void View_TypicalWarnings(object sender, EventArgs e)
        {
            View.SetWarningRows(BuildWarningRows(ApplyTypicalPreset()));
        }

        private void View_DisableWarnings(object sender, EventArgs e)
        {
            var rows = View.GetWarningRows();

            foreach (var row in rows)
            {
                row.Enabled = false;
            }

            View.SetWarningRows(rows);
        }

        /// <summary>
        /// Turns every current row into a disabled setting. It then overwrites or adds each typical
        /// preset entry with the preset thresholds and names taken from the device. Such an entry
        /// is enabled only when the device has no such link or the link looks as the preset
        /// expects.
        /// </summary>
        private IEnumerable<DataLinkWarningSetting> ApplyTypicalPreset()
        {
            // Threshold text that cannot be parsed becomes blank here instead of failing; two rows
            // with the same DataId would make ToDictionary throw.
            var settingsByDataId =
                View.GetWarningRows()
                    .Select(CreateUncheckedSetting)
                    .Where(s => s != null)
                    .ToDictionary(s => s.DataId, s => s);

            // The keys are copied to an array so the loop does not enumerate the dictionary it
            // writes into.
            foreach (var dataId in settingsByDataId.Keys.ToArray())
            {
                settingsByDataId[dataId] = settingsByDataId[dataId].WithEnabled(false);
            }

            foreach (var typical in DataLinkWarningPresets.TypicalSettings)
            {
                var dataLink = ApplicationModel?.DeviceDataModel?.GetDataLink(typical.DataId);
                // A missing data link counts as expected, so a preset entry for an absent link is
                // still enabled.
                var expected = dataLink == null ||
                               DataLinkWarningPresets.LooksLikeExpectedDataLink(typical.DataId, dataLink);

                settingsByDataId[typical.DataId] = CreateSettingFromDataLink(typical.DataId, expected, typical.MinWarning, typical.MaxWarning);
            }

            return settingsByDataId.Values;
        }

        /// <summary>
        /// The rows cover the union of the device's data link ids and the configured ids, in
        /// ascending DataId order through the SortedSet. With no device data model, only configured
        /// ids appear.
        /// </summary>
        private DataLinkWarningViewRow[] BuildWarningRows(IEnumerable<DataLinkWarningSetting> configuredWarnings)
        {
            var configured = DataLinkWarningPresets.ToDictionary(configuredWarnings);
            var dataLinks = ApplicationModel?.DeviceDataModel?.AllDataLinks ?? new Dictionary<ushort, Models.Data.DataLink.DataLinkModel>();
            var dataIds = new SortedSet<ushort>(dataLinks.Keys);

            foreach (var key in configured.Keys)
            {
                dataIds.Add(key);
            }

            return dataIds.Select(id => BuildWarningRow(
                id,
                dataLinks.ContainsKey(id) ? dataLinks[id] : null,
                configured.ContainsKey(id) ? configured[id] : null)).ToArray();
        }

        private DataLinkWarningViewRow BuildWarningRow(ushort id, Models.Data.DataLink.DataLinkModel dataLink, DataLinkWarningSetting setting)
        {
            // Device values win over stored ones, and the fallback is empty text when neither
            // exists.
            var name = dataLink?.Name ?? setting?.Name ?? string.Empty;
            var unit = dataLink?.MeasureUnit ?? setting?.Unit ?? string.Empty;
            var category = dataLink?.Category?.Name ?? setting?.Category ?? string.Empty;

            // A stored, enabled typical setting whose link no longer looks as expected is shown
            // disabled.
            return new DataLinkWarningViewRow
            {
                DataId = id,
                Enabled = setting != null && setting.Enabled && !IsTypicalNameMismatch(dataLink, setting),
                Name = name,
                Unit = unit,
                Category = category,
                MinWarning = FormatOptional(setting?.MinWarning),
                MaxWarning = FormatOptional(setting?.MaxWarning),
                Status = GetStatus(dataLink, setting)
            };
        }

        /// <summary>
        /// The checks run in priority order. A setting without a device link is Missing. A stored
        /// name that differs after NormalizeName, or a typical setting on an unexpected link, is
        /// Name changed. Then comes Typical, then Custom when any threshold is set, and rows with
        /// no setting get an empty status.
        /// </summary>
        private string GetStatus(Models.Data.DataLink.DataLinkModel dataLink, DataLinkWarningSetting setting)
        {
            if (dataLink == null)
            {
                return setting != null ? "Missing" : string.Empty;
            }

            if (setting == null)
            {
                return string.Empty;
            }

            if (!string.IsNullOrWhiteSpace(setting.Name) && !NamesMatch(setting.Name, dataLink.Name))
            {
                return "Name changed";
            }

            if (IsTypicalNameMismatch(dataLink, setting))
            {
                return "Name changed";
            }

            if (DataLinkWarningPresets.IsTypical(setting))
            {
                return "Typical";
            }

            return setting.HasThreshold ? "Custom" : string.Empty;
        }

        /// <summary>
        /// Stops at the first invalid row, shows its message and yields null. Enabled rows with
        /// both thresholds blank fail, and so does min at or above max, such as min "3" with max
        /// "3".
        /// </summary>
        private bool TryCreateSettings(
            IEnumerable<DataLinkWarningViewRow> rows,
            out DataLinkWarningSetting[] settings)
        {
            var result = new List<DataLinkWarningSetting>();

            foreach (var row in rows)
            {
                if (!TryParseOptional(row.MinWarning, out var min))
                {
                    View.ShowValidationError($"DataID {row.DataId}: Min Warning must be a number or blank.");
                    settings = null;
                    return false;
                }

                if (!TryParseOptional(row.MaxWarning, out var max))
                {
                    View.ShowValidationError($"DataID {row.DataId}: Max Warning must be a number or blank.");
                    settings = null;
                    return false;
                }

                if (min.HasValue && max.HasValue && min.Value >= max.Value)
                {
                    View.ShowValidationError($"DataID {row.DataId}: Min Warning must be less than Max Warning.");
                    settings = null;
                    return false;
                }

                if (row.Enabled && !min.HasValue && !max.HasValue)
                {
                    View.ShowValidationError($"DataID {row.DataId}: Enabled warnings need a Min Warning, Max Warning, or both.");
                    settings = null;
                    return false;
                }

                // Disabled rows keep their thresholds in the output, while disabled rows with both
                // fields blank are dropped.
                if (row.Enabled || min.HasValue || max.HasValue)
                {
                    result.Add(CreateSetting(row, min, max));
                }
            }

            // The output is sorted by DataId, whatever the order of the rows.
            settings = result.OrderBy(s => s.DataId).ToArray();

            return true;
        }

        /// <summary>
        /// The parse results are ignored. TryParseOptional resets its output to null first, so text
        /// that cannot be parsed becomes a missing threshold, and min being at or above max is not
        /// checked.
        /// </summary>
        private DataLinkWarningSetting CreateUncheckedSetting(DataLinkWarningViewRow row)
        {
            TryParseOptional(row.MinWarning, out var min);
            TryParseOptional(row.MaxWarning, out var max);

            return CreateSetting(row, min, max);
        }

        private DataLinkWarningSetting CreateSetting(DataLinkWarningViewRow row, float? min, float? max)
        {
            return new DataLinkWarningSetting(
                row.DataId,
                row.Enabled,
                min: min,
                max: max,
                name: row.Name,
                unit: row.Unit,
                category: row.Category);
        }

        /// <summary>
        /// Name, unit and category come from the device data link, or are empty when the device has
        /// none for dataId.
        /// </summary>
        private DataLinkWarningSetting CreateSettingFromDataLink(ushort dataId, bool enabled, float? min, float? max)
        {
            var dataLink = ApplicationModel?.DeviceDataModel?.GetDataLink(dataId);

            return new DataLinkWarningSetting(
                dataId,
                enabled,
                min: min,
                max: max,
                name: dataLink?.Name ?? string.Empty,
                unit: dataLink?.MeasureUnit ?? string.Empty,
                category: dataLink?.Category?.Name ?? string.Empty);
        }

        /// <summary>
        /// Blank or whitespace text is valid and means no threshold. Otherwise the current culture
        /// is tried first, then the invariant one. Where a comma is the decimal separator, "1,5"
        /// and "1.5" both read as 1.5, since NumberStyles.Float allows no group separators.
        /// </summary>
        private static bool TryParseOptional(string text, out float? value)
        {
            value = null;

            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }

            if (float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out var parsed) ||
                float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
            {
                value = parsed;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses up to eight decimals with no trailing zeros in the current culture, so 3 becomes
        /// "3", and a missing value becomes blank, which TryParseOptional reads back as null.
        /// </summary>
        private static string FormatOptional(float? value)
        {
            if (!value.HasValue)
            {
                return string.Empty;
            }

            return value.Value.ToString("0.########", CultureInfo.CurrentCulture);
        }

        private static bool NamesMatch(string left, string right)
        {
            return NormalizeName(left).Equals(NormalizeName(right), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Keeps only letters and digits, so "Engine RPM" and "engine-rpm" match under the
        /// case-insensitive comparison; null counts as empty.
        /// </summary>
        private static string NormalizeName(string value)
        {
            return new string((value ?? string.Empty).Where(char.IsLetterOrDigit).ToArray());
        }

        /// <summary>
        /// True only when the link exists, the setting counts as typical, and the link does not
        /// look like the one the preset expects.
        /// </summary>
        private static bool IsTypicalNameMismatch(Models.Data.DataLink.DataLinkModel dataLink, DataLinkWarningSetting setting)
        {
            return dataLink != null &&
                   DataLinkWarningPresets.IsTypical(setting) &&
                   !DataLinkWarningPresets.LooksLikeExpectedDataLink(setting.DataId, dataLink);
        }
    }
}
