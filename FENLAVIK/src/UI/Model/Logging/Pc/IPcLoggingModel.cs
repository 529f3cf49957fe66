using FENLAVIK.UI.Views.Logging.Pc;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Util.Generic;
using FENLAVIK.Xml.Model.Logging.Pc;
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.Logging.Pc
{
    /// <summary>
    /// Logging of the live data links to CSV files on this computer.
    /// </summary>
    public interface IPcLoggingModel : INotifyPropertyValueChanged
    {
        PcLoggingStatus LoggingStatus { get; }

        LoggingConfig LoggingConfig { get; }

        List<IPcLoggingChannel> GetChannels();

        void SetLoggingConfig(LoggingConfig loggingConfig);

        void Save();

        IActionResponse ToggleLogging();

        IActionResponse MarkLogging();

        IActionResponse CanConfigureLogging();
    }

    /// <summary>
    /// Whether logging runs, waits to restart (for example after a reconnection), and its file.
    /// </summary>
    public class PcLoggingStatus
    {
        public bool IsStarted { get; }
        public bool PendingRestart { get; }
        public string FilePath { get; }

        public PcLoggingStatus(bool isStarted, bool pendingRestart, string filePath)
        {
            IsStarted = isStarted;
            PendingRestart = pendingRestart;
            FilePath = filePath;
        }
    }
}
