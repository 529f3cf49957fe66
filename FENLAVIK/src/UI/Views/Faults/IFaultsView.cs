/*
 * Contract between the fault presenter and its tab view. The view raises events for user requests
 * such as refresh, clear, erase and report handling. The presenter pushes header, summary, history
 * and frame rows, along with the live, offline, busy and engine state, back to the view. It also
 * asks the view for file paths, messages and confirmations.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FENLAVIK.UI.Views.Faults
{
	public interface IFaultsView
	{
		ToolStripMenuItem TabToolStripItem { get; }

		event EventHandler TabSelected;
		event EventHandler Disposed;
		event EventHandler RefreshRequested;
		event EventHandler LoadHistoryRequested;
		event EventHandler ClearRequested;
		event EventHandler EraseRequested;
		event EventHandler SaveReportRequested;
		event EventHandler OpenReportRequested;
		event EventHandler CloseReportRequested;
		/// <summary>
		/// Raised with an int that identifies the selected record.
		/// </summary>
		event EventHandler<int> RecordSelected;

		void SetTabVisible(bool visible);

		void SetTabText(string text);

		void SelectTab();

		void SetHeader(FaultsHeaderInfo header);

		void SetSummary(IList<FaultSummaryRow> rows);

		/// <summary>
		/// The two flags tell the view whether the history list is complete and whether it has been
		/// loaded.
		/// </summary>
		void SetHistory(IList<FaultHistoryRow> rows, bool complete, bool loaded);

		void SetFrame(string title, IList<FaultFrameRow> rows);

		void SetState(bool live, bool offline, bool busy, string busyText, bool engineRunning);

		string AskSaveReportPath(string defaultFileName);

		string AskOpenReportPath();

		void ShowMessage(string text, string caption);

		void ShowError(string text, string caption);

		bool Confirm(string text, string caption);

		void InvokeOnUi(Action action);
	}
}
