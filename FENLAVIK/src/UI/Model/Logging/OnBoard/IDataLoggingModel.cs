using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Datalogging;
using FENLAVIK.Util.ComponentModel;
using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.Logging.OnBoard
{
    /// <summary>
    /// Logging into the device's own memory: its configuration, the logs it holds, and their
    /// download to CSV files.
    /// </summary>
    public interface IDataLoggingModel : INotifyPropertyValueChanged
    {
        DataLoggingInformation Information { get; }
        DataLoggingConfiguration Configuration { get; }
        bool IsDownloading { get; }
        bool IsIdle { get; }
        float Status { get; }
        string StatusText { get; }
        float CurrentLogEntries { get; }
        Dictionary<string, string> Errors { get; }
        List<LogModel> Logs { get; }
        List<DataLinkModel> AvailableChannels { get; }

        /// <summary>
        /// Bytes downloaded so far and in all.
        /// </summary>
        event EventHandler<Tuple<long, long>> DownloadProgress;
        event EventHandler DownloadTimeout;

        void SendGetConfigurationRequest();
        void SendGetLogsSummaryRequest();
        void SendFormatMemoryRequest();
        void SendStartRequest();
        void SendStopRequest();
        void SendConfiguration(ushort frequency, bool switchActiveState, List<ushort> channelIds);
        void SendEraseLog(ushort logId);
        void DownloadLogs(List<Tuple<ushort, string>> logs);
        void CancelDownload();
    }
}
