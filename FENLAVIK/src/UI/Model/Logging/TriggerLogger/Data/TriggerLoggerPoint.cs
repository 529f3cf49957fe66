/*
 * Holds one timestamped sample with a value per trigger logger channel, plus sync state and a
 * simulated flag. Values sit in a fixed MaxChannelCount array and are reached by channel id or
 * integer index.
 */
using FENLAVIK.Comms.Messages.TriggerLogger;
using System;

namespace FENLAVIK.UI.Model.Logging.TriggerLogger.Data
{
    public class TriggerLoggerPoint : ICloneable
    {
        /// <summary>
        /// Timestamp of the point in seconds
        /// </summary>
        public double Timestamp { get; protected set; } = 0.0;
        public bool IsSimulated { get; protected set; } = false;
        public TriggerLoggerSyncState SyncState { get; set; } = TriggerLoggerSyncState.NotSynced;
        protected double[] Values { get; set; }
        
        protected TriggerLoggerPoint(double timestamp, TriggerLoggerSyncState syncState, bool simulated)
        {
            Timestamp = timestamp;
            SyncState = syncState;
            IsSimulated = simulated;
            // Every channel starts at zero, so channels missing from a supplied array read as 0.
            Values = new double[MaxChannelCount];
        }

        public TriggerLoggerPoint(double timestamp, TriggerLoggerSyncState syncState, bool simulated, double[] values = null) : this(timestamp, syncState, simulated)
        {
            if(values != null) 
            {
                // Copies only the overlap: a 3-element array fills channels 0 to 2, and elements
                // past index 7 are dropped.
                for (int i = 0; i < values.Length && i < Values.Length; i++)
                    Values[i] = values[i];
            }
        }
        public double this[TriggerLoggerChannelId channelId]
        {
            get => this[(int)channelId];
            set => this[(int)channelId] = value;
        }

        public double this[int channelId]
        {
            // An index outside 0 to 7 throws from the array access.
            get => Values[channelId];
            set => Values[channelId] = value;
        }

        /// <summary>
        /// Returns an deep copy of the Data Structure
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            // The public constructor copies element by element, so the clone shares no array with
            // this point.
            return new TriggerLoggerPoint(this.Timestamp, this.SyncState, this.IsSimulated, this.Values);
        }

        public static readonly long MaxChannelCount = 8;
    }
}
