/*
 * Holds one trigger logger event: the channel that produced it, a microsecond timestamp, a numeric
 * state, the sync state and whether it was simulated.
 */
using FENLAVIK.Comms.Messages.TriggerLogger;

namespace FENLAVIK.UI.Model.Logging.TriggerLogger.Data
{
    public class TriggerLoggerEvent
    {
        public TriggerLoggerChannelId Channel { get; protected set; } // which pin generated the event.
        public ulong Timestamp { get; protected set; } // timestamp in microseconds.
        public TriggerLoggerSyncState SyncState { get; protected set; }
        public double State { get; protected set; }
        public bool IsSimulated { get; protected set; }

        /// <summary>
        /// Values are stored as given, with no range or ordering checks, and only subclasses can
        /// change them afterwards.
        /// </summary>
        public TriggerLoggerEvent(TriggerLoggerChannelId channel, ulong timestamp, double state, TriggerLoggerSyncState syncState, bool isSimulated)
        {
            Channel = channel;
            Timestamp = timestamp;
            State = state;
            SyncState = syncState;
            IsSimulated = isSimulated;
        }
    }
}
