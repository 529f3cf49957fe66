using System.Collections.Generic;
using FENLAVIK.IO;
using FENLAVIK.UI.Model.Logging.Pc;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.Main.StatusStrip
{
    /// <summary>
    /// State shown by the main status strip. PropertyChanged names the changed member; a change of
    /// DataLinkWarnings means the whole set was rebuilt.
    /// </summary>
    public interface IMEStatusStripModel : INotifyPropertyValueChanged
    {
        IConnectionInfoModel ConnectionInfoModel { get; }

        IEnumerable<ITableMapSelectionModel> TableMapSelections { get; }

        IEnumerable<IDataLinkFeedbackModel> DataLinkWarnings { get; }

        /// <summary>
        /// Frames received and sent since start; only their changes matter.
        /// </summary>
        int RxCount { get; }

        int TxCount { get; }

        bool AutotuneStarted { get; }

        bool PowerCycleRequired { get; }

        bool PlaybackModeStarted { get; }

        ISource CalibrationSource { get; }

        PcLoggingStatus LoggingStatus { get; }
    }
}
