/*
 * Fault log model contract. It exposes support status, live or offline mode, busy state, the
 * current diagnostic report with its badge count and active codes, and change and result events.
 * Its operations refresh, load history, clear, erase, and save, open or close reports.
 */
using System;
using System.Collections.Generic;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Faults;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.Faults
{
	public interface IFaultLogModel : INotifyPropertyValueChanged
	{
		FaultLogSupport Support { get; }
		bool IsLive { get; }
		bool IsOffline { get; }
		string OfflineSource { get; }

		bool IsBusy { get; }
		string BusyText { get; }

		bool EngineRunning { get; }

		FaultDiagnosticReport Report { get; }
		int BadgeCount { get; }

		/// <summary>
		/// An IReadOnlyCollection exposes the codes with no Add or Remove through this property.
		/// </summary>
		IReadOnlyCollection<FaultCode> ActiveCodes { get; }

		event EventHandler<FaultActiveCodeEventArgs> ActiveCodeChanged;
		event EventHandler ReportChanged;
		/// <summary>
		/// EventHandler&lt;T&gt; accepts a T that is not an EventArgs, so handlers receive the
		/// FaultLogRecord directly.
		/// </summary>
		event EventHandler<FaultLogRecord> RecordLoaded;
		/// <summary>
		/// The operation methods return void; these two events carry a string payload.
		/// </summary>
		event EventHandler<string> OperationFailed;
		event EventHandler<string> OperationSucceeded;

		void Refresh();
		void LoadHistory();
		void Clear();
		void Erase();

		void SaveReport(string path);
		void OpenReport(string path);
		void CloseReport();
		string DefaultReportFileName();

		DataLinkModel GetDataLink(ushort id);
		string GetLinkCategory(FaultFrameLayoutEntry entry);
		string FormatFrameValue(FaultFrameValue value);
	}
}
