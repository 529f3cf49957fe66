/*
 * View for on-board data logging. The presenter fills the status, log entry count, channels,
 * errors, information, configuration and logs through properties. The view raises events to toggle
 * logging, ask for configuration or logs, format memory, erase or download logs, and cancel a
 * download.
 */
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Datalogging;
using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Views.Logging.OnBoard
{
    public interface IDataLoggingView
    {
        event EventHandler Disposed;

		event EventHandler<DataLoggingConfiguration> DataLoggingConfigurationChanged;

		#region ViewProperties

		float Status { get; set; }

		string StatusText { get; set; }

		float CurrentLogEntries { get; set; }

		bool IsDownloading { get; set; }

		List<DataLinkModel> AvailableChannels { get; set; }

		List<string> Errors { get; set; }

		DataLoggingInformation Information { get; set; }

		DataLoggingConfiguration Configuration { get; set; }

		List<LogModel> Logs { get; set; }

		#endregion ViewProperties

		event EventHandler<bool> ToggleLogging;
        event EventHandler ConfigurationNeeded;
        event EventHandler LogsNeeded;
        event EventHandler FormatMemory;
        event EventHandler<List<UInt16>> EraseLogs;
        /// <summary>
        /// Each tuple pairs a 16-bit log id with a string for one log to download.
        /// </summary>
        event EventHandler<List<Tuple<UInt16, string>>> DownloadLog;
        event EventHandler CancelDownload;

        void DownloadProgress(Int64 progress, Int64 total);

        void DownloadTimeout();

        void ShowMessage(string text, string caption);
    }
}
