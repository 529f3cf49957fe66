/*
 * Converts fault diagnostic reports to and from a JSON document and reads and writes that document
 * as a file. Saving builds a tree of dictionaries and lists holding a fixed format marker, the ECU
 * identity, log info, the full built-in fault catalogue, the frame layout, the summary and the raw
 * records. Readable text, hour and time fields are added beside the raw numbers. Loading checks
 * the marker and rebuilds the report only from the raw numeric, string and base64 fields; the
 * catalogue and derived fields are ignored. Small lookup helpers read keys tolerantly, turning
 * missing or wrongly typed values into empty strings, zero, false or no items.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;

namespace FENLAVIK.Models.Data.Faults
{
    public static class FaultReportSerializer
    {
        public const string FILE_EXTENSION = "json";

        public const string FILE_FILTER = "ME Fault Report | *.json";

        #region Serialize / Save

        /// <summary>
        /// The length limit is raised to int.MaxValue, so large record histories serialize instead
        /// of throwing at the serializer's default limit.
        /// </summary>
        public static string Serialize(FaultDiagnosticReport report)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer() { MaxJsonLength = int.MaxValue };
            return serializer.Serialize(ToJsonObject(report));
        }

        public static void Save(FaultDiagnosticReport report, string path)
        {
            // UTF8Encoding(false) writes UTF-8 without a byte order mark.
            File.WriteAllText(path, Serialize(report), new UTF8Encoding(false));
        }

        #endregion

        #region Deserialize / Load

        public static FaultDiagnosticReport Load(string path)
        {
            return Deserialize(File.ReadAllText(path));
        }

        public static FaultDiagnosticReport Deserialize(string json)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer() { MaxJsonLength = int.MaxValue };
            // DeserializeObject gives a dictionary only for a JSON object. An array or bare value
            // at the root yields null here and is rejected.
            IDictionary<string, object> root = serializer.DeserializeObject(json) as IDictionary<string, object>;
            if (root == null)
            {
                throw new FormatException("Not a FENLAVIK fault report");
            }

            // The marker must match exactly, including case; a missing marker reads as an empty
            // string and fails.
            if (!string.Equals(Str(root, "format"), "fenlavik-fault-report", StringComparison.Ordinal))
            {
                throw new FormatException("Not a FENLAVIK fault report (missing format marker)");
            }

            return FromJsonObject(root);
        }

        #endregion

        /// <summary>
        /// Builds product_uuid_faults_stamp.json, with the time formatted as yyyyMMdd-HHmm. Missing
        /// or empty parts fall back to ECU and unknown, so product "AB 1" with no uuid gives
        /// AB-1_unknown_faults_, then the stamp and .json.
        /// </summary>
        public static string DefaultFileName(FaultDiagnosticReport report, DateTime now)
        {
            string product = Sanitize(report?.Ecu?.Product);
            string uuid = Sanitize(report?.Ecu?.Uuid);
            if (string.IsNullOrEmpty(product))
            {
                product = "ECU";
            }

            if (string.IsNullOrEmpty(uuid))
            {
                uuid = "unknown";
            }

            return product + "_" + uuid + "_faults_" + now.ToString("yyyyMMdd-HHmm", CultureInfo.InvariantCulture) + ".json";
        }

        /// <summary>
        /// Replaces every character that is invalid in a file name, and every whitespace character,
        /// with '-'; null or empty input gives an empty string.
        /// </summary>
        private static string Sanitize(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder(text.Length);
            foreach (char value in text)
            {
                builder.Append(Array.IndexOf(Path.GetInvalidFileNameChars(), value) >= 0 || char.IsWhiteSpace(value) ? '-' : value);
            }

            return builder.ToString();
        }

        #region Object model

        /// <summary>
        /// Builds the JSON tree key by key. Unsigned values that can exceed the int range are
        /// stored as long so they stay positive, and enums are stored as numbers beside their text
        /// form.
        /// </summary>
        private static Dictionary<string, object> ToJsonObject(FaultDiagnosticReport report)
        {
            Dictionary<string, object> root = new Dictionary<string, object>();
            root["format"] = "fenlavik-fault-report";
            root["format_version"] = 1;
            // Created is written without a time zone or fractional seconds; loading parses it back
            // with the invariant culture.
            root["created"] = report.Created.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);

            Dictionary<string, object> ecu = new Dictionary<string, object>();
            ecu["product"] = report.Ecu.Product ?? string.Empty;
            ecu["model"] = report.Ecu.Model ?? string.Empty;
            ecu["def_version"] = report.Ecu.DefVersion ?? string.Empty;
            ecu["fw_version"] = report.Ecu.FirmwareVersion ?? string.Empty;
            ecu["uuid"] = report.Ecu.Uuid ?? string.Empty;
            root["ecu"] = ecu;

            // A missing Info is written as JSON null, which Obj returns as null on load, leaving
            // report.Info unset.
            root["info"] = report.Info != null ? InfoToJson(report.Info) : null;

            root["catalogue_version"] = (int)report.CatalogueVersion;

            List<object> catalogue = new List<object>();
            // The catalogue comes from the built-in FaultCatalogue rather than from the report,
            // and FromJsonObject never reads it back.
            foreach (FaultCode code in FaultCatalogue.Codes)
            {
                Dictionary<string, object> entry = new Dictionary<string, object>();
                entry["index"] = code.Index;
                entry["code"] = (int)code.Code;
                entry["name"] = code.Name;
                entry["kind"] = (int)code.Kind;
                entry["kind_text"] = FaultEnumText.Text(code.Kind);
                entry["severity"] = (int)code.Severity;
                entry["severity_text"] = FaultEnumText.Text(code.Severity);
                catalogue.Add(entry);
            }

            root["catalogue"] = catalogue;

            List<object> layout = new List<object>();
            foreach (FaultFrameLayoutEntry entry in report.FrameLayout)
            {
                Dictionary<string, object> value = new Dictionary<string, object>();
                value["link_id"] = (int)entry.LinkId;
                value["size"] = (int)entry.Size;
                value["name"] = entry.Name ?? string.Empty;
                value["unit"] = entry.Unit ?? string.Empty;
                // The nullable type enum is written as its byte value, or as null when absent; in
                // the null case the loader leaves Type unset.
                value["type"] = entry.Type.HasValue ? (int)(byte)entry.Type.Value : (object)null;
                layout.Add(value);
            }

            root["frame_layout"] = layout;

            List<object> summary = new List<object>();
            foreach (FaultSummaryEntry entry in report.Summary)
            {
                Dictionary<string, object> value = new Dictionary<string, object>();
                value["code"] = (int)entry.Code;
                value["name"] = entry.CatalogueEntry.Name;
                value["state"] = (int)entry.State;
                value["state_text"] = FaultEnumText.Text(entry.State);
                value["severity"] = (int)entry.Severity;
                value["severity_text"] = FaultEnumText.Text(entry.Severity);
                value["count"] = (int)entry.Count;
                value["lifetime"] = (long)entry.Lifetime;
                value["first_hours_x100"] = (long)entry.FirstHoursX100;
                // first_hours, first_time, last_hours and last_time are derived copies of the raw
                // stamps; only the raw _x100 and _rtc fields are read on load.
                value["first_hours"] = Round(FaultStamps.Hours(entry.FirstHoursX100));
                value["first_rtc"] = (long)entry.FirstRtc;
                value["first_time"] = FaultStamps.RtcIso(entry.FirstRtc);
                value["last_hours_x100"] = (long)entry.LastHoursX100;
                value["last_hours"] = Round(FaultStamps.Hours(entry.LastHoursX100));
                value["last_rtc"] = (long)entry.LastRtc;
                value["last_time"] = FaultStamps.RtcIso(entry.LastRtc);
                summary.Add(value);
            }

            root["summary"] = summary;

            List<object> records = new List<object>();
            foreach (FaultLogRecord record in report.Records)
            {
                // Each record is passed together with the whole report, because occurrence frames
                // are decoded through report.DecodeFrame.
                records.Add(RecordToJson(report, record));
            }

            root["records"] = records;
            // Written as a JSON boolean, which is the only form Bool accepts on load.
            root["history_complete"] = report.HistoryComplete;
            return root;
        }

        private static Dictionary<string, object> InfoToJson(FaultLogInfo info)
        {
            return new Dictionary<string, object>()
            {
                ["catalogue_ver"] = (int)info.CatalogueVersion,
                ["num_codes"] = (int)info.NumCodes,
                ["slot_size"] = (int)info.SlotSize,
                ["frame_len"] = (int)info.FrameLength,
                ["num_frame_links"] = (int)info.NumFrameLinks,
                ["log_capacity"] = (int)info.LogCapacity,
                ["log_used"] = (int)info.LogUsed,
                ["num_summary"] = (int)info.NumSummary,
                ["engine_hours_x100"] = (long)info.EngineHoursX100,
                ["engine_hours"] = Round(info.EngineHours),
                ["mode"] = (int)info.Mode,
                ["mode_text"] = FaultEnumText.Text(info.Mode),
                ["log_status"] = (int)info.LogStatus,
                ["log_status_text"] = FaultEnumText.Text(info.LogStatus),
                ["dropped"] = (int)info.Dropped
            };
        }

        /// <summary>
        /// Writes the common header and body of a record, then a block that depends on its type:
        /// decoded frame values for occurrences, old and new modes for config records, and the
        /// stored entries for checkpoints. FromJsonObject reads back none of these blocks, nor the
        /// name, hours or time fields.
        /// </summary>
        private static Dictionary<string, object> RecordToJson(FaultDiagnosticReport report, FaultLogRecord record)
        {
            Dictionary<string, object> value = new Dictionary<string, object>();
            value["ordinal"] = record.Ordinal;
            value["magic"] = (int)record.Magic;
            value["type"] = (int)record.Type;
            value["type_text"] = FaultEnumText.Text(record.Type);
            value["catalogue_ver"] = (int)record.CatalogueVersion;
            value["seq"] = (long)record.Seq;
            value["code"] = (int)record.Code;
            // Only occurrence records carry a catalogue name; records of other types write null.
            value["name"] = record.Type == FaultRecordType.Occurrence ? record.CatalogueEntry.Name : (object)null;
            value["count"] = (int)record.Count;
            value["lifetime"] = (long)record.Lifetime;
            value["hours_x100"] = (long)record.HoursX100;
            value["hours"] = Round(record.Hours);
            value["rtc"] = (long)record.Rtc;
            value["time"] = FaultStamps.RtcIso(record.Rtc);
            value["body_len"] = (int)record.BodyLength;
            value["slot_size"] = (int)record.SlotSize;
            // A null body is written as an empty base64 string, which loads back as an empty
            // array.
            value["body_base64"] = Convert.ToBase64String(record.Body ?? new byte[0]);

            if (record.Type == FaultRecordType.Occurrence)
            {
                Dictionary<string, object> decoded = new Dictionary<string, object>();
                foreach (FaultFrameValue sample in report.DecodeFrame(record))
                {
                    // JSON object keys must be strings, so link ids become invariant decimal text;
                    // a repeated link id keeps only its last value.
                    decoded[sample.LinkId.ToString(CultureInfo.InvariantCulture)] = Round(sample.Value);
                }

                value["frame"] = decoded;
            }
            else if (record.Type == FaultRecordType.Config)
            {
                Dictionary<string, object> config = new Dictionary<string, object>();
                config["old_mode"] = record.ConfigOldMode.HasValue ? (int)(byte)record.ConfigOldMode.Value : (object)null;
                config["new_mode"] = record.ConfigNewMode.HasValue ? (int)(byte)record.ConfigNewMode.Value : (object)null;
                value["config"] = config;
            }
            else if (record.Type == FaultRecordType.Checkpoint)
            {
                Dictionary<string, object> checkpoint = new Dictionary<string, object>();
                checkpoint["hours_x100"] = record.CheckpointHoursX100.HasValue ? (long)record.CheckpointHoursX100.Value : (object)null;

                List<object> entries = new List<object>();
                foreach (FaultCheckpointEntry entry in record.CheckpointEntries)
                {
                    Dictionary<string, object> encoded = new Dictionary<string, object>();
                    encoded["code"] = (int)entry.Code;
                    encoded["count"] = (int)entry.Count;
                    encoded["lifetime"] = (long)entry.Lifetime;
                    encoded["first_hours_x100"] = (long)entry.FirstHoursX100;
                    encoded["first_rtc"] = (long)entry.FirstRtc;
                    encoded["last_hours_x100"] = (long)entry.LastHoursX100;
                    encoded["last_rtc"] = (long)entry.LastRtc;
                    entries.Add(encoded);
                }

                checkpoint["entries"] = entries;
                value["checkpoint"] = checkpoint;
            }

            return value;
        }

        // NaNs and infinities are not JSON numbers; emit null instead.
        private static object Round(float value)
        {
            // The float is widened to double and rounded to four decimals, so 12.345678f becomes
            // 12.3457.
            return float.IsNaN(value) || float.IsInfinity(value) ? (object)null : Math.Round(value, 4);
        }

        #endregion

        #region From JSON

        /// <summary>
        /// Rebuilds a report field by field from the parsed tree, starting from a new
        /// FaultDiagnosticReport so that anything absent keeps its default. The narrowing casts
        /// expect values that fit the field types written by ToJsonObject.
        /// </summary>
        private static FaultDiagnosticReport FromJsonObject(IDictionary<string, object> root)
        {
            FaultDiagnosticReport report = new FaultDiagnosticReport();
            DateTime created;
            // A missing or unparseable created string leaves Created as the new report set it.
            if (DateTime.TryParse(Str(root, "created"), CultureInfo.InvariantCulture, DateTimeStyles.None, out created))
            {
                report.Created = created;
            }

            IDictionary<string, object> ecu = Obj(root, "ecu");
            if (ecu != null)
            {
                // Str turns absent ECU fields into empty strings rather than null.
                report.Ecu.Product = Str(ecu, "product");
                report.Ecu.Model = Str(ecu, "model");
                report.Ecu.DefVersion = Str(ecu, "def_version");
                report.Ecu.FirmwareVersion = Str(ecu, "fw_version");
                report.Ecu.Uuid = Str(ecu, "uuid");
            }

            IDictionary<string, object> info = Obj(root, "info");
            if (info != null)
            {
                report.Info = new FaultLogInfo()
                {
                    CatalogueVersion = (ushort)Int(info, "catalogue_ver"),
                    NumCodes = (ushort)Int(info, "num_codes"),
                    SlotSize = (ushort)Int(info, "slot_size"),
                    FrameLength = (ushort)Int(info, "frame_len"),
                    NumFrameLinks = (ushort)Int(info, "num_frame_links"),
                    LogCapacity = (ushort)Int(info, "log_capacity"),
                    LogUsed = (ushort)Int(info, "log_used"),
                    NumSummary = (ushort)Int(info, "num_summary"),
                    EngineHoursX100 = (uint)Int(info, "engine_hours_x100"),
                    Mode = (FaultLogMode)(byte)Int(info, "mode"),
                    LogStatus = (FaultLogStatus)(byte)Int(info, "log_status"),
                    Dropped = (ushort)Int(info, "dropped")
                };
            }

            // A missing catalogue_version is read as 1, while other missing numbers are read as 0.
            report.CatalogueVersion = (ushort)Int(root, "catalogue_version", 1);

            foreach (IDictionary<string, object> entry in Arr(root, "frame_layout"))
            {
                // Arr skips any item in frame_layout that is not a JSON object.
                FaultFrameLayoutEntry layout = new FaultFrameLayoutEntry((ushort)Int(entry, "link_id"), (byte)Int(entry, "size"));
                layout.Name = Str(entry, "name");
                layout.Unit = Str(entry, "unit");
                object type;
                if (entry.TryGetValue("type", out type) && type != null)
                {
                    layout.Type = (ReportingType)(byte)Convert.ToInt32(type, CultureInfo.InvariantCulture);
                }

                report.FrameLayout.Add(layout);
            }

            foreach (IDictionary<string, object> entry in Arr(root, "summary"))
            {
                report.Summary.Add(new FaultSummaryEntry()
                {
                    Code = (ushort)Int(entry, "code"),
                    State = (FaultState)(byte)Int(entry, "state"),
                    Severity = (FaultSeverity)(byte)Int(entry, "severity"),
                    Count = (ushort)Int(entry, "count"),
                    Lifetime = (uint)Int(entry, "lifetime"),
                    FirstHoursX100 = (uint)Int(entry, "first_hours_x100"),
                    FirstRtc = (uint)Int(entry, "first_rtc"),
                    LastHoursX100 = (uint)Int(entry, "last_hours_x100"),
                    LastRtc = (uint)Int(entry, "last_rtc")
                });
            }

            foreach (IDictionary<string, object> entry in Arr(root, "records"))
            {
                FaultLogRecord record = new FaultLogRecord()
                {
                    Ordinal = (int)Int(entry, "ordinal"),
                    Magic = (ushort)Int(entry, "magic"),
                    Type = (FaultRecordType)(byte)Int(entry, "type"),
                    CatalogueVersion = (byte)Int(entry, "catalogue_ver"),
                    Seq = (uint)Int(entry, "seq"),
                    Code = (ushort)Int(entry, "code"),
                    Count = (ushort)Int(entry, "count"),
                    Lifetime = (uint)Int(entry, "lifetime"),
                    HoursX100 = (uint)Int(entry, "hours_x100"),
                    Rtc = (uint)Int(entry, "rtc"),
                    BodyLength = (ushort)Int(entry, "body_len"),
                    SlotSize = (ushort)Int(entry, "slot_size")
                };

                // Invalid base64 makes Convert.FromBase64String throw a FormatException, which
                // ends the whole load.
                string body = Str(entry, "body_base64");
                record.Body = string.IsNullOrEmpty(body) ? new byte[0] : Convert.FromBase64String(body);
                report.Records.Add(record);
            }

            // Only a JSON true counts; a string such as "true", or a missing key, gives false.
            report.HistoryComplete = Bool(root, "history_complete");
            return report;
        }

        private static IDictionary<string, object> Obj(IDictionary<string, object> parent, string key)
        {
            object value;
            // Missing keys and values that are not JSON objects both give null.
            return parent.TryGetValue(key, out value) ? value as IDictionary<string, object> : null;
        }

        private static IEnumerable<IDictionary<string, object>> Arr(IDictionary<string, object> parent, string key)
        {
            object value;
            // A missing key or a non-list value yields no items. A string is enumerable, but its
            // characters are not dictionaries, so it yields none either.
            System.Collections.IEnumerable list = parent.TryGetValue(key, out value) ? value as System.Collections.IEnumerable : null;
            if (list == null)
            {
                yield break;
            }

            foreach (object item in list)
            {
                IDictionary<string, object> dict = item as IDictionary<string, object>;
                if (dict != null)
                {
                    yield return dict;
                }
            }
        }

        /// <summary>
        /// Non-string values are converted with the invariant culture, so the number 12 reads as
        /// "12"; missing or null keys give an empty string.
        /// </summary>
        private static string Str(IDictionary<string, object> parent, string key)
        {
            object value;
            return parent.TryGetValue(key, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : string.Empty;
        }

        /// <summary>
        /// Returns fallback for a missing or null key and for values Convert.ToInt64 rejects, such
        /// as non-numeric text. Fractional numbers are rounded to the nearest integer by
        /// Convert.ToInt64.
        /// </summary>
        private static long Int(IDictionary<string, object> parent, string key, long fallback = 0)
        {
            object value;
            if (!parent.TryGetValue(key, out value) || value == null)
            {
                return fallback;
            }

            try
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return fallback;
            }
        }

        private static bool Bool(IDictionary<string, object> parent, string key)
        {
            object value;
            return parent.TryGetValue(key, out value) && value is bool && (bool)value;
        }

        #endregion
    }
}
