using FENLAVIK.Comms.Messages.TriggerLogger;
using FENLAVIK.UI.Model.Logging.TriggerLogger.Channel;
using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.Logging.TriggerLogger
{
    /// <summary>
    /// The trigger logger of the device: its channels, its state, and the log files.
    /// </summary>
    public interface ITriggerLoggerModel
    {
        List<ITriggerLoggerChannelModel> Channels { get; }
        List<TriggerLoggerChannelId> ChannelsIds { get; }
        ITriggerLoggerChannelModel TriggerLoggerEventsChannel { get; }
        /// <summary>
        /// The data channel with that id; null for the sync events id.
        /// </summary>
        ITriggerLoggerChannelModel this[TriggerLoggerChannelId id] { get; }

        bool IsEnabled { get; }
        bool IsStarted { get; }
        event EventHandler<bool> LoggingEnabled;
        event EventHandler<bool> LoggingStarted;

        void ToggleLogging();
        void EcuIsSupportedRequest();
        void Save(string filePath);
        void Save(string filePath, double timestampMin, double timestampMax);
        void Load(string filePath);
    }
}
