using FENLAVIK.Comms.Messages.TriggerLogger;
using FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel;
using FENLAVIK.UI.Model;
using FENLAVIK.UI.Model.TriggerLogger;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger
{
    /// <summary>
    /// Data model for TriggerLogger data
    /// </summary>
    public class TriggerLoggerModel : DataModel<TriggerLoggerPoint>
    {
        /// <summary>
        /// Difference between two nearest by receiving timestamps
        /// </summary>
        public uint Frequency { get; set; }

        /// <summary>
        /// Last received timestamp
        /// </summary>
        public ulong CurrentTimestamp { get; set; }

        /// <summary>
        /// Last report response entity for each channel
        /// </summary>
        public Dictionary<ushort, ReportResponse.Entity> LastChannelEntity { get; private set; }

        /// <summary>
        /// Id's of enabled channels from TriggerLogger config response
        /// </summary>
        public List<ushort> ChannelBitmask { get; set; }

        /// <summary>
        /// Existing TriggerLoggerChannelModels
        /// </summary>
        Dictionary<ushort, ITriggerLoggerChannelModel> TriggerLoggerChannels { get; set; }

        /// <summary>
        /// Channel for TriggerLoggerEvents
        /// </summary>
        public ITriggerLoggerChannelModel TriggerLoggerEventsChannel { get; set; }

        /// <summary>
        /// The sync-events channel uses id -1, which keeps it outside the ushort-keyed channel
        /// dictionary.
        /// </summary>
        public TriggerLoggerModel()
        {
            TriggerLoggerChannels = new Dictionary<ushort, ITriggerLoggerChannelModel>();
            LastChannelEntity = new Dictionary<ushort, ReportResponse.Entity>();
            // The events channel is created once here, and Clear does not remove it.
            TriggerLoggerEventsChannel = new TriggerLoggerChannelModel(this, -1, "Sync Events", Color.Orange);
        }

        /// <summary>
        /// Returns TriggerLoggerChannel Id's
        /// </summary>
        public List<ushort> ChannelsIds => TriggerLoggerChannels.Keys.ToList();

        /// <summary>
        /// TriggerLoggerChannels
        /// </summary>
        public List<ITriggerLoggerChannelModel> Channels => TriggerLoggerChannels.Values.ToList();

        /// <summary>
        /// Return or change specific TriggerLoggerChannel
        /// </summary>
        /// <param name="id">Chaneel index</param>
        /// <returns></returns>
        public ITriggerLoggerChannelModel this[ushort id]
        {
            get
            {
                ITriggerLoggerChannelModel value = null;
                // An unknown id returns null instead of throwing.
                TriggerLoggerChannels.TryGetValue(id, out value);
                return value;
            }
            set
            {
                // Assigning to an existing id replaces that channel.
                TriggerLoggerChannels[id] = value;
            }
        }

        /// <summary>
        /// Clear all channels
        /// </summary>
        public override void Clear()
        {
            // Clear also drops every channel, whereas Reset keeps the channels and clears only the
            // timing state, the last entities and the base data.
            Reset();
            TriggerLoggerChannels.Clear();
        }

        /// <summary>
        /// Reset channel
        /// </summary>
        public void Reset()
        {
            Frequency = 0;
            CurrentTimestamp = 0;
            LastChannelEntity.Clear();
            // The base Clear is called here, so Clear only needs to remove the channels in
            // addition.
            base.Clear();
        }
    }
}
