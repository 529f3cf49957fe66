using System;
using System.Linq;

namespace FENLAVIK.UI.Model.TriggerLogger
{
    /// <summary>
    /// Data structure for storing data points incomming from TriggerLogger data packet.
    /// </summary>
    public class TriggerLoggerPoint : ICloneable
    {
        /// <summary>
        /// Total received values for one timestamp. Each value represents one data channel.
        /// </summary>
        public static readonly long MaxChannelCount = 8L;

        /// <summary>
        /// Timestamp when values was read from one of the data chanels
        /// </summary>
        public double Timestamp { get; protected set; }
        /// <summary>
        /// Status of TriggerLoggerPoint
        /// </summary>
        public TriggerLoggerSyncState SyncState { get; set; }
        /// <summary>
        /// Stored values
        /// </summary>
        protected double[] Values { get; set; }

        /// <summary>
        /// TriggerLoggerPoint constructor
        /// </summary>
        /// <param name="timestamp">Timestamp of received data</param>
        /// <param name="syncState">Status of received data</param>
        public TriggerLoggerPoint(double timestamp, TriggerLoggerSyncState syncState)
        {           
            Timestamp = timestamp;
            SyncState = syncState;
            // The array always has MaxChannelCount slots, so every channel index from 0 to 7 is
            // readable even if fewer values were supplied.
            Values = new double[MaxChannelCount];
        }

        /// <summary>
        /// TriggerLoggerPoint constructor
        /// </summary>
        /// <param name="timestamp">Timestamp of received data</param>
        /// <param name="syncState">Status of received data</param>
        /// <param name="values">Values in timestamp</param>
        public TriggerLoggerPoint(double timestamp, TriggerLoggerSyncState syncState, double[] values) : this(timestamp, syncState)
        {
            // Copies up to the shorter of the two lengths. Extra input values are dropped and
            // missing ones stay 0, so a 3-element array gives channels 3 to 7 the value 0. A null
            // array throws here.
            for (int i = 0; i < values.Length && i < Values.Length; i++)
            {
                Values[i] = values[i];
            }         
        }

        /// <summary>
        /// Returns value for specific channel id
        /// </summary>
        /// <param name="channelId">Channel identificator</param>
        public double this[TriggerLoggerChannel channelId]
        {
            get
            {
                // The enum value is used directly as the array index, so TriggerLoggerChannel
                // values must stay within 0 to 7.
                return this[(int)channelId];
            }
            set
            {
                this[(int)channelId] = value;
            }
        }

        /// <summary>
        /// Returns value for specific channel index
        /// </summary>
        /// <param name="channelId">Channel index</param>
        public double this[int channelId]
        {
            get
            {
                // An index outside 0 to 7 throws IndexOutOfRangeException. No bounds check is done
                // here.
                return Values[channelId];
            }
            set
            {
                Values[channelId] = value;
            }
        }

        /// <summary>
        /// Clone TriggerLoggerPoint
        /// </summary>
        public object Clone()
        {
            // The values are copied element by element through the three-argument constructor, so
            // the clone does not share its array with the original.
            return new TriggerLoggerPoint(this.Timestamp, this.SyncState, this.Values);
        }
    }
}
