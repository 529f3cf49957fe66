/*
 * Tracks the fault log of the connected ECU, and of an optionally opened saved report, as bindable
 * state for the UI. The constructor subscribes to application-model and protocol events. When a
 * data model finishes loading with a def version of at least MIN_DEF_VERSION, the live report is
 * replaced and Refresh runs. ECU operations go through RunOperation, which lets one run at a time
 * on a background task; that task sends requests, awaits the answers and fills the live report
 * under syncRoot. Separately, value changes on the RPM link and the three active-bit links update
 * EngineRunning and the active fault codes, and ActiveCodeChanged is raised once per transition.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FENLAVIK.Comms;
using FENLAVIK.Comms.Channels;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.Faults;
using FENLAVIK.Comms.Messages.Reporting;
using FENLAVIK.Models;
using FENLAVIK.Models.Data;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Faults;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Util.Log;

namespace FENLAVIK.UI.Model.Faults {
	/// <summary>Fault log model for the diagnosis Faults tab and the report viewer.</summary>
	public class FaultLogModel : BindableBase, IFaultLogModel, INotifyPropertyValueChanged, IDisposable {
		/// <summary>
		/// DefVersion parses the def version as an integer, and an unparsable one counts as 0;
		/// anything below this marks the fault log NotSupported in DataModelLoadEnded.
		/// </summary>
		public const int MIN_DEF_VERSION = 88;
		public const ushort RPM_LINK_ID = 1;
		/// <summary>
		/// The three active-bit link ids are read in this order as bits0, bits1 and bits2 and
		/// passed to FaultFrameDecoder.ActiveIndexes.
		/// </summary>
		public const ushort ACTIVE_BITS_0_LINK_ID = 2339;
		public const ushort ACTIVE_BITS_1_LINK_ID = 2340;
		public const ushort ACTIVE_BITS_2_LINK_ID = 2341;
		/// <summary>
		/// While the ECU answers busy, Clear sleeps CLEAR_BUSY_RETRY_MS after every attempt,
		/// including the last, so five busy replies wait about 500 ms in total.
		/// </summary>
		private const int CLEAR_BUSY_RETRIES = 5;
		private const int CLEAR_BUSY_RETRY_MS = 100;
		/// <summary>Hard ceiling on the GET_OCCURRENCE loop (covers a log that never reports end-of-history).</summary>
		private const int HISTORY_SAFETY_LIMIT = 4096;
		/// <summary>
		/// This text is used both by the local check in Erase and when the ECU refuses the erase
		/// because the engine is running.
		/// </summary>
		public const string ENGINE_MUST_BE_STOPPED = "The engine must be stopped to erase the fault log history.";
		public const string NO_RESPONSE = "The ECU did not answer the fault log request.";

		/// <summary>
		/// Guards liveReport, offlineReport, liveCancellation, reportingTypes, activeIndexes and
		/// activeCodes; UpdateActiveIndexes collects its transitions under it and raises them only
		/// after releasing it.
		/// </summary>
		private readonly object syncRoot = new object();
		private readonly FENLAVIK.UI.Model.Main.IApplicationModel applicationModel;
		private readonly MessageListener listener;
		/// <summary>
		/// RunOperation takes this slot with a zero timeout, so an operation requested while
		/// another runs is dropped, not queued; the background task's finally releases it.
		/// </summary>
		private readonly SemaphoreSlim ioGate = new SemaphoreSlim(1, 1);
		/// <summary>
		/// Cancelled and replaced on every supported data-model load, on disconnect and in Dispose;
		/// each operation captures the token current when it starts, so earlier operations see the
		/// cancellation.
		/// </summary>
		private CancellationTokenSource liveCancellation = new CancellationTokenSource();
		/// <summary>
		/// Filled in place by FetchInfoLayoutSummary and FetchHistory; replaced by a fresh report
		/// holding only the EcuInfo when a supported data model loads.
		/// </summary>
		private FaultDiagnosticReport liveReport = new FaultDiagnosticReport();
		/// <summary>
		/// Non-null only while a loaded file is open; it then shadows liveReport in Report,
		/// BuildExport and GetDataLink.
		/// </summary>
		private FaultDiagnosticReport offlineReport;
		/// <summary>
		/// Link id to reporting type, taken from the latest SetState/SetSpecialCfg entity map; each
		/// new map replaces the whole set.
		/// </summary>
		private readonly Dictionary<ushort, ReportingType> reportingTypes = new Dictionary<ushort, ReportingType>();
		private readonly HashSet<int> activeIndexes = new HashSet<int>();
		private readonly Dictionary<int, FaultCode> activeCodes = new Dictionary<int, FaultCode>();
		private DataLinkModel rpmLink;
		/// <summary>
		/// After BindDataLinks this always holds three entries, any of which is null when the model
		/// lacks that link.
		/// </summary>
		private DataLinkModel[] activeBitLinks = new DataLinkModel[0];
		private FaultLogSupport support;
		private bool isLive;
		private bool isOffline;
		private string offlineSource;
		private bool isBusy;
		private string busyText = string.Empty;
		private bool engineRunning;
		private int badgeCount;

		private static ILogger Logger = LogRepository.Instance["Core"];

		/// <summary>
		/// Nothing is fetched until a data-model load completes; Dispose removes these
		/// subscriptions.
		/// </summary>
		public FaultLogModel(FENLAVIK.UI.Model.Main.IApplicationModel applicationModel) {
			this.applicationModel = applicationModel ?? throw new ArgumentNullException(nameof(applicationModel));
			listener = new MessageListener(this);
			applicationModel.PropertyChanged += ApplicationModel_PropertyChanged;
			applicationModel.ProtocolService.MessageFrameReceived += ProtocolService_MessageFrameReceived;
			applicationModel.ProtocolService.DataModelLoadEnded += ProtocolService_DataModelLoadEnded;
		}

		private ProtocolService ProtocolService {
			get { return applicationModel.ProtocolService; }
		}

		/// <summary>
		/// MessageListener overrides only the SetState and SetSpecialCfg visits; every other frame
		/// type falls to the adapter's defaults.
		/// </summary>
		private void ProtocolService_MessageFrameReceived(object sender, MessageFrame frame) {
			// SetState/SetSpecialCfg broadcasts arrive without a request; they carry the per-link
			// reporting types.
			frame.Accept(listener);
		}

		/// <summary>
		/// A DeviceStatus change matters only when it leaves the service disconnected; a
		/// DeviceDataModel change rebinds the links to the new model, which may be null.
		/// </summary>
		private void ApplicationModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e) {
			if (e.IsProperty(nameof(FENLAVIK.UI.Model.Main.IApplicationModel.DeviceStatus))) {
				if (!ProtocolService.IsConnected()) {
					ResetLive();
				}
			} else if (e.IsProperty(nameof(FENLAVIK.UI.Model.Main.IApplicationModel.DeviceDataModel))) {
				BindDataLinks(applicationModel.DeviceDataModel);
			}
		}

		/// <summary>
		/// Links are rebound before the version check, so engine and active-code state follow the
		/// new model even when its def is too old. For example, version "87" gives NotSupported,
		/// while "88" gives a fresh live report and a Refresh.
		/// </summary>
		private void ProtocolService_DataModelLoadEnded(object sender, Tuple<int, DeviceDataModel> e) {
			DeviceDataModel model = e?.Item2;
			if (model == null || !ProtocolService.IsConnected()) {
				return;
			}
			BindDataLinks(model);
			if (DefVersion(model) < MIN_DEF_VERSION) {
				Support = FaultLogSupport.NotSupported;
				IsLive = false;
				return;
			}
			// Cancelling first stops work still tied to the old token. If that work has not yet
			// released ioGate, RunOperation drops the Refresh below.
			lock (syncRoot) {
				liveCancellation.Cancel();
				liveCancellation = new CancellationTokenSource();
				liveReport = new FaultDiagnosticReport { Ecu = EcuInfo(model) };
				BadgeCount = 0;
			}
			RaiseReportChanged();
			// The new report has no records and HistoryComplete is false, so this Refresh reads
			// info, layout and summary but not the occurrence history.
			Refresh();
		}

		/// <summary>
		/// Returns 0 when the model, its version information or the version string is missing or
		/// not an integer; for example "88" gives 88 and "8.8" gives 0.
		/// </summary>
		private static int DefVersion(DeviceDataModel model) {
			int.TryParse(model?.VersionInformation?.Version, NumberStyles.Integer, CultureInfo.InvariantCulture, out int version);
			return version;
		}

		/// <summary>
		/// Missing fields become empty strings; GetDataLink later compares Product and DefVersion
		/// against the connected model.
		/// </summary>
		private static FaultReportEcuInfo EcuInfo(DeviceDataModel model) {
			return new FaultReportEcuInfo {
				Product = model.VersionInformation?.ProductName ?? string.Empty,
				Model = model.VersionInformation?.ModelName ?? string.Empty,
				DefVersion = model.VersionInformation?.Version ?? string.Empty,
				FirmwareVersion = model.VersionInformation?.FWVersion ?? string.Empty,
				Uuid = model.ECU_UUID ?? string.Empty,
			};
		}

		/// <summary>
		/// Runs on disconnect. It cancels running work, drops the reporting map and raises an
		/// inactive transition for each active code. liveReport is kept, so the last read report
		/// stays visible.
		/// </summary>
		private void ResetLive() {
			lock (syncRoot) {
				liveCancellation.Cancel();
				liveCancellation = new CancellationTokenSource();
				reportingTypes.Clear();
			}
			Support = FaultLogSupport.Unknown;
			IsLive = false;
			IsBusy = false;
			BusyText = string.Empty;
			EngineRunning = false;
			UpdateActiveIndexes(new HashSet<int>());
		}

		/// <summary>
		/// The old links are unsubscribed before the new ones are resolved, so handlers are never
		/// attached twice; a null model leaves every link null and detaches all handlers. Derived
		/// state is then recomputed at once rather than on the next value change.
		/// </summary>
		private void BindDataLinks(DeviceDataModel model) {
			lock (syncRoot) {
				if (rpmLink != null) rpmLink.PropertyChanged -= RpmLink_PropertyChanged;
				foreach (DataLinkModel link in activeBitLinks) if (link != null) link.PropertyChanged -= ActiveBitsLink_PropertyChanged;
				rpmLink = model?.GetDataLink(RPM_LINK_ID);
				activeBitLinks = new[] { ACTIVE_BITS_0_LINK_ID, ACTIVE_BITS_1_LINK_ID, ACTIVE_BITS_2_LINK_ID }
					.Select(id => model?.GetDataLink(id)).ToArray();
				if (rpmLink != null) rpmLink.PropertyChanged += RpmLink_PropertyChanged;
				foreach (DataLinkModel link in activeBitLinks) if (link != null) link.PropertyChanged += ActiveBitsLink_PropertyChanged;
			}
			UpdateEngineRunning();
			UpdateActiveIndexes(ReadActiveIndexes());
		}

		private void RpmLink_PropertyChanged(object sender, PropertyValueChangedEventArgs e) {
			if (e.IsProperty(nameof(DataLinkModel.Value))) UpdateEngineRunning();
		}

		private void UpdateEngineRunning() {
			// Copied once so the null check and the Value read use the same link; the engine
			// counts as running only while connected with RPM strictly above zero.
			DataLinkModel link = rpmLink;
			EngineRunning = link != null && ProtocolService.IsConnected() && link.Value > 0f;
		}

		private void ActiveBitsLink_PropertyChanged(object sender, PropertyValueChangedEventArgs e) {
			if (e.IsProperty(nameof(DataLinkModel.Value))) UpdateActiveIndexes(ReadActiveIndexes());
		}

		/// <summary>
		/// Returns an empty set when disconnected or NotSupported, which clears all active codes;
		/// with Support still Unknown the bits are decoded, and a missing link reads as 0.
		/// </summary>
		private HashSet<int> ReadActiveIndexes() {
			if (!ProtocolService.IsConnected() || Support == FaultLogSupport.NotSupported) {
				return new HashSet<int>();
			}
			DataLinkModel[] links = activeBitLinks;
			float bits0 = links.Length > 0 && links[0] != null ? links[0].Value : 0f;
			float bits1 = links.Length > 1 && links[1] != null ? links[1].Value : 0f;
			float bits2 = links.Length > 2 && links[2] != null ? links[2].Value : 0f;
			return FaultFrameDecoder.ActiveIndexes(bits0, bits1, bits2);
		}

		/// <summary>
		/// Diffs against the previous set. Example: previous {3,7} and current {7,9} give an
		/// inactive event for 3 and an active event for 9, and nothing for 7. An index the
		/// catalogue lacks becomes FaultCode.Unknown, so 9 gives Unknown(60009). Removals come
		/// before additions.
		/// </summary>
		private void UpdateActiveIndexes(HashSet<int> current) {
			List<FaultActiveCodeEventArgs> transitions = new List<FaultActiveCodeEventArgs>();
			lock (syncRoot) {
				// The set is iterated through a snapshot because the loop removes from it.
				foreach (int index in activeIndexes.ToArray()) {
					if (!current.Contains(index)) {
						activeIndexes.Remove(index);
						if (activeCodes.TryGetValue(index, out FaultCode code)) {
							activeCodes.Remove(index);
							transitions.Add(new FaultActiveCodeEventArgs(code, false));
						}
					}
				}
				foreach (int index in current) {
					if (activeIndexes.Add(index)) {
						FaultCode code = FaultCatalogue.ByIndex(index) ?? FaultCode.Unknown((ushort)(60000 + index));
						activeCodes[index] = code;
						transitions.Add(new FaultActiveCodeEventArgs(code, true));
					}
				}
			}
			foreach (FaultActiveCodeEventArgs change in transitions) ActiveCodeChanged?.Invoke(this, change);
		}

		/// <summary>
		/// Entries in the live layout whose link id is absent from the new map keep their previous
		/// Type; the offline report is not touched, since BuildExport applies the map to export
		/// copies.
		/// </summary>
		private void OnReportingMap(IEnumerable<KeyValuePair<ushort, byte>> map) {
			lock (syncRoot) {
				reportingTypes.Clear();
				foreach (KeyValuePair<ushort, byte> pair in map) reportingTypes[pair.Key] = (ReportingType)pair.Value;
				ApplyReportingTypes(liveReport);
			}
		}

		private void ApplyReportingTypes(FaultDiagnosticReport report) {
			// An empty map leaves every Type unchanged rather than resetting it.
			if (report == null || reportingTypes.Count == 0) return;
			foreach (FaultFrameLayoutEntry entry in report.FrameLayout) {
				if (reportingTypes.TryGetValue(entry.LinkId, out ReportingType type)) entry.Type = type;
			}
		}

		// ------------------------------------------------------------------
		// Operations
		// ------------------------------------------------------------------

		public void Refresh() {
			// History is reread only if it was already loaded or partly loaded, meaning there are
			// records or the report is marked complete; otherwise only the snapshots are
			// refreshed.
			RunOperation("Reading fault log...", token => {
				FaultDiagnosticReport report;
				lock (syncRoot) report = liveReport;
				bool historyPresent = report.Records.Count > 0 || report.HistoryComplete;
				if (!FetchInfoLayoutSummary(report, token)) return;
				if (historyPresent) FetchHistory(report, token);
			});
		}

		public void LoadHistory() {
			RunOperation("Reading fault history...", token => {
				FaultDiagnosticReport report;
				lock (syncRoot) report = liveReport;
				// Info is fetched first only when missing, because FetchHistory derives its loop
				// limit from Info.LogCapacity.
				if (!report.HasInfo && !FetchInfoLayoutSummary(report, token)) return;
				FetchHistory(report, token);
			});
		}

		public void Clear() {
			RunOperation("Clearing fault counters...", token => {
				FaultsClearResponse response = null;
				// The loop stops on no answer or a non-busy reply; after five busy replies, the
				// last busy response is checked below.
				for (int attempt = 0; attempt < CLEAR_BUSY_RETRIES; attempt++) {
					response = Send<FaultsClearResponse>(new FaultsClearRequest(), token);
					if (response == null || !response.IsBusy) break;
					Thread.Sleep(CLEAR_BUSY_RETRY_MS);
				}
				if (response == null) {
					Fail(NO_RESPONSE);
					return;
				}
				if (!response.Status.IsSuccessful()) {
					Fail(response.IsBusy
						? "The ECU is busy writing the fault log; try again in a moment."
						: "Clear refused: " + response.Status?.ToString());
					return;
				}
				FaultDiagnosticReport report;
				lock (syncRoot) report = liveReport;
				bool historyPresent = report.Records.Count > 0 || report.HistoryComplete;
				// The reread mirrors Refresh. Failures inside it raise OperationFailed on their
				// own, and the success message below is still raised.
				if (FetchInfoLayoutSummary(report, token) && historyPresent) FetchHistory(report, token);
				OperationSucceeded?.Invoke(this, "Fault counters cleared.");
			});
		}

		public void Erase() {
			// Uses the cached RPM-based flag before any request; the ECU can still refuse through
			// IsRefusedEngineRunning.
			if (EngineRunning) {
				Fail(ENGINE_MUST_BE_STOPPED);
				return;
			}
			RunOperation("Erasing fault log...", token => {
				FaultsEraseLogResponse response = Send<FaultsEraseLogResponse>(new FaultsEraseLogRequest(), token);
				if (response == null) {
					Fail(NO_RESPONSE);
					return;
				}
				if (!response.Status.IsSuccessful()) {
					Fail(response.IsRefusedEngineRunning
						? ENGINE_MUST_BE_STOPPED
						: "Erase refused: " + response.Status?.ToString());
					return;
				}
				FaultDiagnosticReport report;
				lock (syncRoot) {
					report = liveReport;
					// Records are cleared locally and HistoryComplete is reset, so the reread
					// below covers only info, layout and summary.
					report.Records.Clear();
					report.HistoryComplete = false;
				}
				FetchInfoLayoutSummary(report, token);
				OperationSucceeded?.Invoke(this, "Fault log erased.");
			});
		}

		/// <summary>
		/// Runs synchronously on the caller's thread and bypasses RunOperation, so it works while
		/// offline and while an operation is running; errors are logged and reported, not thrown.
		/// </summary>
		public void SaveReport(string path) {
			try {
				FaultReportSerializer.Save(BuildExport(), path);
				OperationSucceeded?.Invoke(this, "Diagnostic report saved to " + path);
			} catch (Exception e) {
				Logger.LogError("{0}:{1}:Failed to save the diagnostic report. {2}", nameof(FaultLogModel), nameof(SaveReport), e.ToString());
				Fail("Could not save the diagnostic report: " + e.Message);
			}
		}

		/// <summary>
		/// While a report is open, RunOperation refuses ECU operations until CloseReport. A failed
		/// load leaves the previous offline state unchanged.
		/// </summary>
		public void OpenReport(string path) {
			try {
				FaultDiagnosticReport report = FaultReportSerializer.Load(path);
				lock (syncRoot) offlineReport = report;
				OfflineSource = path;
				IsOffline = true;
				RaiseReportChanged();
			} catch (Exception e) {
				Logger.LogError("{0}:{1}:Failed to open the diagnostic report. {2}", nameof(FaultLogModel), nameof(OpenReport), e.ToString());
				Fail("Could not open the diagnostic report: " + e.Message);
			}
		}

		public void CloseReport() {
			lock (syncRoot) offlineReport = null;
			OfflineSource = null;
			IsOffline = false;
			RaiseReportChanged();
		}

		/// <summary>
		/// The name is built from the offline report if one is open, otherwise the live report,
		/// with local time.
		/// </summary>
		public string DefaultReportFileName() {
			return FaultReportSerializer.DefaultFileName(Report, DateTime.Now);
		}

		/// <summary>
		/// Works on a clone, so the reporting types and labels never alter the report being shown.
		/// Name and Unit come first from the connected def's link, then from the stored entry, then
		/// are left empty. For an offline report from another product or def, GetDataLink returns
		/// null and the stored labels are kept.
		/// </summary>
		private FaultDiagnosticReport BuildExport() {
			FaultDiagnosticReport report;
			lock (syncRoot) {
				report = (offlineReport ?? liveReport).Clone();
				ApplyReportingTypes(report);
			}
			report.Created = DateTime.Now;
			// Labels and units from the imported def for every layout link, so the report is
			// self-contained.
			var entries = new List<FaultFrameLayoutEntry>(report.FrameLayout.Count);
			foreach (FaultFrameLayoutEntry entry in report.FrameLayout) {
				DataLinkModel link = GetDataLink(entry.LinkId);
				entries.Add(new FaultFrameLayoutEntry(entry.LinkId, entry.Size) {
					Type = entry.Type,
					Name = link?.Name ?? entry.Name ?? string.Empty,
					Unit = link?.MeasureUnit ?? entry.Unit ?? string.Empty,
				});
			}
			report.FrameLayout = entries;
			return report;
		}

		// ------------------------------------------------------------------
		// Engine plumbing
		// ------------------------------------------------------------------

		private void RunOperation(string text, Action<CancellationToken> operation) {
			// Checks run in order: offline, connection, then gate. Busy flags are set on the
			// calling thread before the task starts and cleared in its finally. The token is read
			// before the task is queued, so a cancellation in between is caught by
			// ThrowIfCancellationRequested.
			if (IsOffline) {
				// An opened report is read-only data; ECU operations are meaningless against it.
				Fail("Close the opened report to work with the connected ECU.");
				return;
			}
			if (!ProtocolService.IsConnected()) {
				Fail("No ECU connected.");
				return;
			}
			if (!ioGate.Wait(0)) {
				Logger.LogInfo("{0}:{1}:Fault log operation already running, ignoring.", nameof(FaultLogModel), nameof(RunOperation));
				return;
			}
			CancellationToken token;
			lock (syncRoot) token = liveCancellation.Token;
			IsBusy = true;
			BusyText = text;
			// LongRunning is used because operations block on responses and on Thread.Sleep.
			Task.Factory.StartNew(() => {
				try {
					token.ThrowIfCancellationRequested();
					operation(token);
				} catch (OperationCanceledException) {
					Logger.LogInfo("{0}:{1}:Fault log operation cancelled.", nameof(FaultLogModel), nameof(RunOperation));
				} catch (Exception e) {
					Logger.LogError("{0}:{1}:Fault log operation failed. {2}", nameof(FaultLogModel), nameof(RunOperation), e.ToString());
					Fail("Fault log operation failed: " + e.Message);
				} finally {
					BusyText = string.Empty;
					IsBusy = false;
					ioGate.Release();
				}
			}, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
		}

		/// <summary>
		/// Returns null when no frame was sent, and also, through the as cast, when the answer is
		/// of another type; callers treat both as no answer.
		/// </summary>
		private T Send<T>(MessageRequest request, CancellationToken token) where T : MessageResponse {
			MessageFrameWrapper frame = ProtocolService.SendMessageFrame(request);
			if (frame == null) return null;
			return frame.AwaitResponse(token) as T;
		}

		/// <summary>Reads the def info and the paged GET_FRAME_LAYOUT / GET_SUMMARY snapshots.</summary>
		private bool FetchInfoLayoutSummary(FaultDiagnosticReport report, CancellationToken token) {
			// Getting no GET_INFO answer at all is taken to mean the ECU has no fault log, whereas
			// a failed status only raises OperationFailed and leaves Support as it was.
			var info = Send<FaultsGetInfoResponse>(new FaultsGetInfoRequest(), token);
			if (info == null) {
				Support = FaultLogSupport.NotSupported;
				IsLive = false;
				Logger.LogInfo("{0}:{1}:GET_INFO timed out - fault log not supported.", nameof(FaultLogModel), nameof(FetchInfoLayoutSummary));
				return false;
			}
			if (!info.Status.IsSuccessful() || info.Info == null) {
				Fail("GET_INFO failed: " + info.Status?.ToString());
				return false;
			}
			Support = FaultLogSupport.Supported;
			IsLive = true;

			var layout = new List<FaultFrameLayoutEntry>();
			ushort offset = 0;
			// Layout pages hold 200 entries. With Total 450, requests go out at offsets 0, 200 and
			// 400, and the third returns Num 50, so the offset reaches 450 and the loop stops. A
			// page with Num 0 also stops it.
			while (true) {
				var page = Send<FaultsGetFrameLayoutResponse>(new FaultsGetFrameLayoutRequest(offset, 200), token);
				if (page == null) { Fail(NO_RESPONSE); return false; }
				if (!page.Status.IsSuccessful()) {
					Fail("GET_FRAME_LAYOUT failed: " + page.Status?.ToString());
					return false;
				}
				layout.AddRange(page.Entries);
				offset = (ushort)(offset + page.Num);
				if (page.Num == 0 || offset >= page.Total) break;
			}

			// Summary pages hold 40 entries under the same stop rules; both lists are assigned
			// only after both loops succeed, so a failure part way leaves the report unchanged.
			var summary = new List<FaultSummaryEntry>();
			offset = 0;
			while (true) {
				var page = Send<FaultsGetSummaryResponse>(new FaultsGetSummaryRequest(offset, 40), token);
				if (page == null) { Fail(NO_RESPONSE); return false; }
				if (!page.Status.IsSuccessful()) {
					Fail("GET_SUMMARY failed: " + page.Status?.ToString());
					return false;
				}
				summary.AddRange(page.Entries);
				offset = (ushort)(offset + page.Num);
				if (page.Num == 0 || offset >= page.Total) break;
			}

			lock (syncRoot) {
				report.Info = info.Info;
				report.CatalogueVersion = 1;
				report.FrameLayout = layout;
				report.Summary = summary;
				ApplyReportingTypes(report);
				// The badge is updated only while this report is still the live one; a report
				// replaced by a newer data-model load during the fetch does not touch it.
				if (ReferenceEquals(report, liveReport)) BadgeCount = report.CodesWithCount;
			}
			RaiseReportChanged();
			return true;
		}

		/// <summary>Reads the occurrence history front to back until END_OF_HISTORY.</summary>
		private void FetchHistory(FaultDiagnosticReport report, CancellationToken token) {
			// The report is emptied and ReportChanged raised before reading, so the UI clears
			// before records stream in through RecordLoaded.
			lock (syncRoot) {
				report.Records.Clear();
				report.HistoryComplete = false;
			}
			RaiseReportChanged();

			// For example, LogCapacity 2000 gives max(4096, 8000) = 8000 requests, while 500 gives
			// 4096; missing Info gives 4096.
			int limit = Math.Max(HISTORY_SAFETY_LIMIT, (report.Info?.LogCapacity ?? 0) * 4);
			for (int occurrence = 0; occurrence < limit; occurrence++) {
				token.ThrowIfCancellationRequested();
				// Set from the worker thread and counted from 1.
				BusyText = "Reading fault history (" + (occurrence + 1) + ")...";
				var response = Send<FaultsGetOccurrenceResponse>(
					new FaultsGetOccurrenceRequest((ushort)occurrence), token);
				if (response == null) { Fail(NO_RESPONSE); return; }
				// The end marker is checked before the status, so it ends the loop normally
				// whatever its status.
				if (response.IsEndOfHistory) break;
				// A failure returns with the records read so far and HistoryComplete still false;
				// reaching the limit without an end marker still marks the history complete.
				if (!response.Status.IsSuccessful() || response.Record == null) {
					Fail("GET_OCCURRENCE failed: " + response.Status?.ToString());
					return;
				}
				lock (syncRoot) report.Records.Add(response.Record);
				RecordLoaded?.Invoke(this, response.Record);
			}
			lock (syncRoot) report.HistoryComplete = true;
			RaiseReportChanged();
		}

		/// <summary>
		/// Handlers run on the calling thread, which is the background task for failures during
		/// operations.
		/// </summary>
		private void Fail(string message) {
			Logger.LogError("{0}:{1}", nameof(FaultLogModel), message);
			OperationFailed?.Invoke(this, message);
		}

		private void RaiseReportChanged() {
			ReportChanged?.Invoke(this, EventArgs.Empty);
		}

		// ------------------------------------------------------------------
		// Data-model helpers (IFaultLogModel)
		// ------------------------------------------------------------------

		public DataLinkModel GetDataLink(ushort id) {
			// A connected model is required even for an offline report, which maps to its links
			// only when product and def version match case-insensitively; otherwise every id gives
			// null.
			DeviceDataModel model = applicationModel.DeviceDataModel;
			if (model == null) return null;
			FaultDiagnosticReport report;
			lock (syncRoot) report = offlineReport;
			if (report != null && (!string.Equals(report.Ecu.Product, model.VersionInformation?.ProductName, StringComparison.OrdinalIgnoreCase)
				|| !string.Equals(report.Ecu.DefVersion, model.VersionInformation?.Version, StringComparison.OrdinalIgnoreCase))) {
				// A report captured against another def than the connected ECU: its links are not known.
				return null;
			}
			return model.GetDataLink(id);
		}

		/// <summary>
		/// Gives "Other" when there is no link or its category name is empty.
		/// </summary>
		public string GetLinkCategory(FaultFrameLayoutEntry entry) {
			DataLinkModel link = GetDataLink(entry.LinkId);
			string category = link?.Category?.Name;
			if (!string.IsNullOrEmpty(category)) return category;
			return "Other";
		}

		/// <summary>
		/// The value is rounded away from zero for the text lookup, so 2.5 looks up 3 and -2.5
		/// looks up -3. With no link or no text, it falls back to at most three decimals, so
		/// 12.34567 gives "12.346" and 4 gives "4".
		/// </summary>
		public string FormatFrameValue(FaultFrameValue value) {
			DataLinkModel link = GetDataLink(value.LinkId);
			if (link != null) {
				string hexText = link.GetTextForValue((float)Math.Round(value.Value, MidpointRounding.AwayFromZero));
				if (hexText != null) return hexText;
			}
			return value.Value.ToString("0.###", CultureInfo.InvariantCulture);
		}

		// ------------------------------------------------------------------

		private class MessageListener : MessageVisitorAdapter {
			private readonly FaultLogModel model;

			public MessageListener(FaultLogModel model) {
				this.model = model;
			}

			public override object Visit(SetStateResponse frame) {
				if (frame.EntityMap != null && frame.EntityMap.Count > 0) {
					model.OnReportingMap(frame.EntityMap.Select(entity => new KeyValuePair<ushort, byte>(entity.id, entity.type)));
				}
				return null;
			}

			public override object Visit(SetSpecialCfgResponse frame) {
				if (frame.EntityMap != null && frame.EntityMap.Count > 0) {
					model.OnReportingMap(frame.EntityMap.Select(entity => new KeyValuePair<ushort, byte>(entity.id, entity.type)));
				}
				return null;
			}
		}

		/// <summary>
		/// Unknown after a disconnect; set to Supported or NotSupported by GET_INFO or by the
		/// def-version check.
		/// </summary>
		public FaultLogSupport Support {
			get { return support; }
			private set { SetProperty(ref support, value); }
		}

		public bool IsLive {
			get { return isLive; }
			private set { SetProperty(ref isLive, value); }
		}

		public bool IsOffline {
			get { return isOffline; }
			private set { SetProperty(ref isOffline, value); }
		}

		public string OfflineSource {
			get { return offlineSource; }
			private set { SetProperty(ref offlineSource, value); }
		}

		public bool IsBusy {
			get { return isBusy; }
			private set { SetProperty(ref isBusy, value); }
		}

		public string BusyText {
			get { return busyText; }
			private set { SetProperty(ref busyText, value); }
		}

		public bool EngineRunning {
			get { return engineRunning; }
			private set { SetProperty(ref engineRunning, value); }
		}

		public int BadgeCount {
			get { return badgeCount; }
			private set { SetProperty(ref badgeCount, value); }
		}

		/// <summary>
		/// While a report is open it shadows the live one.
		/// </summary>
		public FaultDiagnosticReport Report {
			get {
				lock (syncRoot) return offlineReport ?? liveReport;
			}
		}

		public IReadOnlyCollection<FaultCode> ActiveCodes {
			get {
				// Returns an array copy taken under the lock, so callers can enumerate it while
				// transitions continue.
				lock (syncRoot) return activeCodes.Values.ToArray();
			}
		}

		public event EventHandler<FaultActiveCodeEventArgs> ActiveCodeChanged;
		public event EventHandler ReportChanged;
		public event EventHandler<FaultLogRecord> RecordLoaded;
		public event EventHandler<string> OperationFailed;
		public event EventHandler<string> OperationSucceeded;

		/// <summary>
		/// BindDataLinks(null) detaches the link handlers and sets EngineRunning to false;
		/// cancelling the token stops a running operation at its next check.
		/// </summary>
		public void Dispose() {
			applicationModel.PropertyChanged -= ApplicationModel_PropertyChanged;
			applicationModel.ProtocolService.MessageFrameReceived -= ProtocolService_MessageFrameReceived;
			applicationModel.ProtocolService.DataModelLoadEnded -= ProtocolService_DataModelLoadEnded;
			BindDataLinks(null);
			liveCancellation.Cancel();
		}
	}
}
