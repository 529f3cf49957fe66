/*
 * Connects a fault-log view to its model and keeps the two in step. The constructor wires model
 * events to handlers and view requests to model calls, then renders everything once. Model
 * handlers first check the disposed flag, then marshal the work onto the view's thread with
 * InvokeOnUi. Each Render method reads Model.Report afresh and pushes plain row objects to the
 * view. The selected history ordinal is the one piece of state kept here, shared between
 * RecordSelected and RenderFrame. Dispose removes the model subscriptions and is triggered by the
 * view's own Disposed event.
 */
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Faults;
using FENLAVIK.Properties;
using FENLAVIK.UI.Model.Faults;
using FENLAVIK.UI.Model.Main.StatusStrip;
using FENLAVIK.UI.Views.Faults;
using FENLAVIK.Util.Log;
using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Controllers.Faults
{
    /// <summary>
    /// Binds a <see cref="IFaultsView"/> to an <see cref="IFaultLogModel"/>. Model events are
    /// re-dispatched onto the view's UI thread before the view is updated.
    /// </summary>
    public class FaultsController : IDisposable
    {
        /// <summary>
        /// Used only to log the messages from successful model operations.
        /// </summary>
        private static readonly ILogger Logger = LogRepository.Instance["UI"];

        /// <summary>
        /// Title for every error and confirmation dialog this controller raises.
        /// </summary>
        private const string CAPTION = "Fault log";

        /// <summary>
        /// Shown in the header only when the log status is PendingErase.
        /// </summary>
        private const string PENDING_ERASE_HINT =
            "The engine has run since the log filled; records are being dropped until the next stop.";

        /// <summary>
        /// Set once by Dispose; the model handlers test it so that events arriving after teardown
        /// do not touch the view.
        /// </summary>
        private bool disposed;

        private IFaultsView View { get; set; }

        private IFaultLogModel Model { get; set; }

        /// <summary>
        /// A value of -1 means no history row is selected, and RenderFrame then shows its
        /// placeholder. The ordinal is kept when the report changes, and RenderFrame looks it up
        /// again in whatever report is current.
        /// </summary>
        private int selectedOrdinal = -1;

        /// <summary>
        /// Both arguments are required. The final RenderAll fills the view from the model's current
        /// state before any model event has arrived.
        /// </summary>
        public FaultsController(IFaultsView view, IFaultLogModel model)
        {
            View = view ?? throw new ArgumentNullException(nameof(view));
            Model = model ?? throw new ArgumentNullException(nameof(model));

            Model.PropertyChanged += Model_PropertyChanged;
            Model.ReportChanged += Model_ReportChanged;
            Model.RecordLoaded += Model_RecordLoaded;
            Model.OperationFailed += Model_OperationFailed;
            Model.OperationSucceeded += Model_OperationSucceeded;

            // Refresh, LoadHistory and CloseReport are forwarded without confirmation. Their
            // results come back through the model events wired above.
            View.RefreshRequested += (s, e) => Model.Refresh();
            View.LoadHistoryRequested += (s, e) => Model.LoadHistory();
            View.ClearRequested += View_ClearRequested;
            View.EraseRequested += View_EraseRequested;
            View.SaveReportRequested += View_SaveReportRequested;
            View.OpenReportRequested += View_OpenReportRequested;
            View.CloseReportRequested += (s, e) => Model.CloseReport();
            View.RecordSelected += View_RecordSelected;
            // Ties this controller's lifetime to the view, so the model subscriptions are dropped
            // when the view goes away.
            View.Disposed += (s, e) => Dispose();

            RenderAll();
        }

        /// <summary>
        /// Sorts changes by property name into three groups, each refreshing only the parts of the
        /// view that depend on those properties.
        /// </summary>
        private void Model_PropertyChanged(object sender, Util.ComponentModel.PropertyValueChangedEventArgs e)
        {
            if (disposed)
                return;

            // Support, live and offline changes all decide whether the tab is shown. An offline
            // change also swaps the data source between the ECU and an opened report, so it needs
            // a full re-render. Entering offline mode also brings the tab to the front.
            if (e.IsProperty(nameof(IFaultLogModel.Support)) ||
                e.IsProperty(nameof(IFaultLogModel.IsLive)) ||
                e.IsProperty(nameof(IFaultLogModel.IsOffline)))
            {
                View.InvokeOnUi(() =>
                {
                    UpdateTabVisibility();
                    UpdateState();
                    if (e.IsProperty(nameof(IFaultLogModel.IsOffline)))
                    {
                        RenderAll();
                        if (Model.IsOffline)
                            View.SelectTab();
                    }
                });
            }
            else if (e.IsProperty(nameof(IFaultLogModel.IsBusy)) ||
                e.IsProperty(nameof(IFaultLogModel.BusyText)) ||
                e.IsProperty(nameof(IFaultLogModel.EngineRunning)))
            {
                // Busy text and engine state only feed the state bar.
                View.InvokeOnUi(UpdateState);
            }
            else if (e.IsProperty(nameof(IFaultLogModel.BadgeCount)))
            {
                // The badge count only appears in the tab caption.
                View.InvokeOnUi(UpdateTabText);
            }
        }

        /// <summary>
        /// A new or changed report may alter every section, so all of them are rebuilt.
        /// </summary>
        private void Model_ReportChanged(object sender, EventArgs e)
        {
            if (!disposed)
                View.InvokeOnUi(RenderAll);
        }

        /// <summary>
        /// The record argument is not used. The whole history list is rebuilt from
        /// Model.Report.Records, while the header, summary and frame are left as they are.
        /// </summary>
        private void Model_RecordLoaded(object sender, FaultLogRecord record)
        {
            if (!disposed)
                View.InvokeOnUi(RenderHistory);
        }

        /// <summary>
        /// Failures reach the user as an error dialog on the UI thread.
        /// </summary>
        private void Model_OperationFailed(object sender, string message)
        {
            if (!disposed)
                View.InvokeOnUi(() => View.ShowError(message, CAPTION));
        }

        /// <summary>
        /// Successes are only logged and never shown. No view is touched here, so no marshalling is
        /// needed.
        /// </summary>
        private void Model_OperationSucceeded(object sender, string message)
        {
            Logger.LogInfo("{0}:{1}", nameof(FaultsController), message);
        }

        /// <summary>
        /// Clear runs only after the user confirms. The prompt states that lifetime counts and
        /// history survive.
        /// </summary>
        private void View_ClearRequested(object sender, EventArgs e)
        {
            if (View.Confirm("Zero the clearable counters of every code?\n\nLifetime counts and the " +
                "history are kept.", CAPTION))
                Model.Clear();
        }

        /// <summary>
        /// Erase is refused outright while the engine runs, using the model's current EngineRunning
        /// value. Only when the engine is stopped does the user get the confirmation prompt.
        /// </summary>
        private void View_EraseRequested(object sender, EventArgs e)
        {
            if (Model.EngineRunning)
            {
                View.ShowError("The engine must be stopped to erase the fault log history.", CAPTION);
                return;
            }

            if (View.Confirm("Erase the whole fault log?\n\nEvery record, counter and lifetime count is " +
                "lost. Engine hours are kept. Consider saving a diagnostic report first.", CAPTION))
                Model.Erase();
        }

        /// <summary>
        /// The model supplies the proposed file name. A null or empty path from the dialog means
        /// nothing is saved.
        /// </summary>
        private void View_SaveReportRequested(object sender, EventArgs e)
        {
            string path = View.AskSaveReportPath(Model.DefaultReportFileName());
            if (!string.IsNullOrEmpty(path))
                Model.SaveReport(path);
        }

        /// <summary>
        /// A null or empty path from the dialog means no report is opened.
        /// </summary>
        private void View_OpenReportRequested(object sender, EventArgs e)
        {
            string path = View.AskOpenReportPath();
            if (!string.IsNullOrEmpty(path))
                Model.OpenReport(path);
        }

        /// <summary>
        /// Only the freeze-frame pane depends on the selection, so only that pane is redrawn.
        /// </summary>
        private void View_RecordSelected(object sender, int ordinal)
        {
            selectedOrdinal = ordinal;
            RenderFrame();
        }

        /// <summary>
        /// Each step reads the model independently. The order only decides which part of the view
        /// updates first.
        /// </summary>
        private void RenderAll()
        {
            UpdateTabVisibility();
            UpdateTabText();
            UpdateState();
            RenderHeader();
            RenderSummary();
            RenderHistory();
            RenderFrame();
        }

        private void UpdateTabVisibility()
        {
            // In offline mode the tab is always shown, whatever the support value. Live, it is
            // shown only when the ECU reports Supported.
            View.SetTabVisible(Model.IsOffline || Model.Support == FaultLogSupport.Supported);
        }

        private void UpdateTabText()
        {
            // Offline, the badge counts the report's codes that have a count; live, it uses the
            // model's BadgeCount. For example, a badge of 3 gives the tab name followed by " (3)",
            // and zero gives the plain name.
            int badge = Model.IsOffline ? Model.Report.CodesWithCount : Model.BadgeCount;
            View.SetTabText(badge > 0 ? Strings.FaultsTabName + " (" + badge + ")" : Strings.FaultsTabName);
        }

        private void UpdateState()
        {
            View.SetState(Model.IsLive, Model.IsOffline, Model.IsBusy, Model.BusyText, Model.EngineRunning);
        }

        /// <summary>
        /// The Source line has three forms: an opened report, a connected ECU, or no log. The other
        /// header fields are set only when the report carries Info, and otherwise stay at their
        /// defaults.
        /// </summary>
        private void RenderHeader()
        {
            FaultDiagnosticReport report = Model.Report;

            FaultsHeaderInfo header = new FaultsHeaderInfo();

            if (Model.IsOffline)
            {
                // A null OfflineSource is replaced by an empty string so that GetFileName still
                // gets a value.
                header.Source = "Report: " + System.IO.Path.GetFileName(Model.OfflineSource ?? string.Empty) +
                    " (read-only) - " + report.Ecu.Product + " " + report.Ecu.Uuid +
                    ", DEF " + report.Ecu.DefVersion + ", FW " + report.Ecu.FirmwareVersion;
            }
            else
                header.Source = Model.IsLive ? "Connected ECU" : "No fault log";

            FaultLogInfo info = report.Info;
            if (info != null)
            {
                header.EngineHours = FaultStamps.HoursText(info.EngineHoursX100);
                // Example: 37 of 120 records used gives 100*37/120 = 30.83, which rounds to 31%. A
                // zero capacity shows 0% instead of dividing by zero.
                int percent = info.LogCapacity > 0
                    ? (int)Math.Round(100.0 * info.LogUsed / info.LogCapacity) : 0;
                header.LogUsage = info.LogUsed + " / " + info.LogCapacity + " (" + percent + "%)";
                header.Mode = FaultEnumText.Text(info.Mode);

                header.LogStatus = FaultEnumText.Text(info.LogStatus);
                // Any status other than Ok is flagged so the view can highlight it.
                header.LogStatusWarning = info.LogStatus != FaultLogStatus.Ok;
                header.LogStatusHint = info.LogStatus == FaultLogStatus.PendingErase ? PENDING_ERASE_HINT : string.Empty;
                // Formatted with the invariant culture so the count does not vary with regional
                // settings.
                header.Dropped = info.Dropped.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            View.SetHeader(header);
        }

        /// <summary>
        /// Builds one row per summary entry. Severity comes from the catalogue when the code is
        /// known, and otherwise falls back to the severity stored with the entry.
        /// </summary>
        private void RenderSummary()
        {
            List<FaultSummaryRow> rows = new List<FaultSummaryRow>();
            foreach (FaultSummaryEntry entry in Model.Report.Summary)
            {
                FaultCode code = entry.CatalogueEntry;
                rows.Add(new FaultSummaryRow
                {
                    Code = entry.Code,
                    Name = code.Name,
                    Kind = code.Kind,
                    Severity = code.IsKnown ? code.Severity : entry.Severity,
                    State = entry.State,
                    IsActive = entry.IsActive,
                    Count = entry.Count,
                    Lifetime = entry.Lifetime,
                    FirstSeen = StampText(entry.FirstHoursX100, entry.FirstRtc),
                    LastSeen = StampText(entry.LastHoursX100, entry.LastRtc),
                });
            }

            View.SetSummary(rows);
        }

        /// <summary>
        /// Engine hours are always shown. The RTC date is appended only when it is non-zero,
        /// because zero is treated as no clock stamp.
        /// </summary>
        private static string StampText(uint hoursX100, uint rtc)
        {
            string text = FaultStamps.HoursText(hoursX100);
            if (rtc != 0)
                text += ", " + FaultStamps.RtcText(rtc);
            return text;
        }

        /// <summary>
        /// Only Occurrence records fill Code, Count and Severity. Other record types get empty Code
        /// and Count strings and leave Severity at its default.
        /// </summary>
        private void RenderHistory()
        {
            FaultDiagnosticReport report = Model.Report;
            List<FaultHistoryRow> rows = new List<FaultHistoryRow>();
            foreach (FaultLogRecord record in report.Records)
            {
                FaultHistoryRow row = new FaultHistoryRow
                {
                    Ordinal = record.Ordinal,
                    Type = record.Type,
                    TypeText = FaultEnumText.Text(record.Type),
                    Description = record.Description,
                    Hours = FaultStamps.HoursText(record.HoursX100),
                    Date = FaultStamps.RtcText(record.Rtc),
                };

                if (record.Type == FaultRecordType.Occurrence)
                {
                    FaultCode code = record.CatalogueEntry;
                    row.Code = record.Code.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    // Shows the clearable count against the lifetime count, for example "2 / 15".
                    row.Count = record.Count + " / " + record.Lifetime;
                    row.Severity = code.Severity;
                }
                else
                {
                    row.Code = string.Empty;
                    row.Count = string.Empty;
                }

                rows.Add(row);
            }

            // A partial history still counts as available once it holds at least one record. An
            // incomplete history with no records is reported as unavailable.
            bool available = report.HistoryComplete || report.Records.Count > 0;
            View.SetHistory(rows, report.HistoryComplete, available);
        }

        /// <summary>
        /// Builds the detail rows for the selected record according to its type, then puts the
        /// Sequence and Date rows in front of them.
        /// </summary>
        private void RenderFrame()
        {
            FaultDiagnosticReport report = Model.Report;
            FaultLogRecord record = selectedOrdinal >= 0 ? report.GetRecord(selectedOrdinal) : null;

            List<FaultFrameRow> rows = new List<FaultFrameRow>();

            string title;
            // Covers both no selection and an ordinal for which the report returns no record. The
            // placeholder title is shown with an empty list and no Record rows.
            if (record == null)
            {
                View.SetFrame("Freeze frame (select a history row)", rows);
                return;
            }

            switch (record.Type)
            {
                case FaultRecordType.Occurrence:
                {
                    title = "Freeze frame - " + record.Code + " " + record.CatalogueEntry.Name +
                        " at " + FaultStamps.HoursText(record.HoursX100);
                    // For each decoded value, the name is taken from the matching data link if
                    // there is one. Otherwise it uses the entry's own name, or "Link <id>" when
                    // that name is empty. The unit follows the same fallback order.
                    foreach (FaultFrameValue value in report.DecodeFrame(record))
                    {
                        DataLinkModel link = Model.GetDataLink(value.LinkId);
                        rows.Add(new FaultFrameRow
                        {
                            Category = Model.GetLinkCategory(value.Entry),
                            Name = link?.Name ?? (string.IsNullOrEmpty(value.Entry.Name)
                                ? "Link " + value.LinkId : value.Entry.Name),
                            Value = Model.FormatFrameValue(value),
                            Unit = link?.MeasureUnit ?? (value.Entry.Unit ?? string.Empty),
                        });
                    }
                    // Adds a placeholder row so that an occurrence with nothing decoded still
                    // shows something.
                    if (rows.Count == 0)
                        rows.Add(new FaultFrameRow
                        {
                            Category = "Other",
                            Name = "No freeze frame data",
                            Value = string.Empty,
                            Unit = string.Empty,
                        });
                    break;
                }
                case FaultRecordType.Checkpoint:
                    title = "Checkpoint at " + FaultStamps.HoursText(record.HoursX100);
                    // The engine-hours row appears only when the checkpoint carries that value.
                    // Each counter entry then adds two rows, one for count and lifetime and one
                    // for when it was last seen.
                    if (record.CheckpointHoursX100.HasValue)
                        rows.Add(new FaultFrameRow
                        {
                            Category = "Checkpoint",
                            Name = "Engine hours",
                            Value = FaultStamps.HoursText(record.CheckpointHoursX100.Value),
                            Unit = string.Empty,
                        });
                    foreach (FaultCheckpointEntry entry in record.CheckpointEntries)
                    {
                        // The name comes from the catalogue, because checkpoint entries carry only
                        // the code.
                        FaultCode code = FaultCatalogue.Lookup(entry.Code);
                        rows.Add(new FaultFrameRow
                        {
                            Category = "Counters",
                            Name = entry.Code + " " + code.Name,
                            Value = entry.Count + " / " + entry.Lifetime,
                            Unit = "count / lifetime",
                        });
                        rows.Add(new FaultFrameRow
                        {
                            Category = "Counters",
                            Name = entry.Code + " last seen",
                            Value = StampText(entry.LastHoursX100, entry.LastRtc),
                            Unit = string.Empty,
                        });
                    }
                    break;
                case FaultRecordType.Config:
                    title = "Logging mode changed at " + FaultStamps.HoursText(record.HoursX100);
                    // A missing mode, on either the previous or the new side, is shown as "?".
                    rows.Add(new FaultFrameRow
                    {
                        Category = "Configuration",
                        Name = "Previous mode",
                        Value = record.ConfigOldMode.HasValue
                            ? FaultEnumText.Text(record.ConfigOldMode.Value) : "?",
                        Unit = string.Empty,
                    });
                    rows.Add(new FaultFrameRow
                    {
                        Category = "Configuration",
                        Name = "New mode",
                        Value = record.ConfigNewMode.HasValue
                            ? FaultEnumText.Text(record.ConfigNewMode.Value) : "?",
                        Unit = string.Empty,
                    });
                    break;
                // A Clear record has no detail rows of its own, so only the Sequence and Date rows
                // appear.
                case FaultRecordType.Clear:
                    title = "Counters cleared at " + FaultStamps.HoursText(record.HoursX100);
                    break;
                default:
                    title = FaultEnumText.Text(record.Type);
                    break;
            }

            // Both rows go in at index 0, so Date goes in first and Sequence then pushes it down.
            // The final order is Sequence, Date, then the type-specific rows.
            rows.Insert(0, new FaultFrameRow
            {
                Category = "Record",
                Name = "Date",
                Value = FaultStamps.RtcText(record.Rtc),
                Unit = string.Empty,
            });
            rows.Insert(0, new FaultFrameRow
            {
                Category = "Record",
                Name = "Sequence",
                Value = record.Seq.ToString(System.Globalization.CultureInfo.InvariantCulture),
                Unit = string.Empty,
            });

            View.SetFrame(title, rows);
        }

        /// <summary>
        /// Safe to call more than once because it returns early after the first call. Only the
        /// model subscriptions are removed; the view's handlers stay attached to the view.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;

            Model.PropertyChanged -= Model_PropertyChanged;
            Model.ReportChanged -= Model_ReportChanged;
            Model.RecordLoaded -= Model_RecordLoaded;
            Model.OperationFailed -= Model_OperationFailed;
            Model.OperationSucceeded -= Model_OperationSucceeded;
        }
    }
}
