/*
 * Decodes a trigger-logger report: a two-byte entry count at offset 1, then three-byte entries
 * from offset 3. Each entry is unpacked into an Entity holding a channel, a state bit, a sync
 * state and a gap.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using System;
using System.Collections.Generic;

namespace FENLAVIK.Comms.Messages.TriggerLogger
{
    public class ReportResponse : MessageResponse
    {
        /// <summary>
        /// Holds one logged entry; its values are set only through the constructor.
        /// </summary>
        public class Entity
        {
            public TriggerLoggerChannelId Channel { get; private set; }
            public bool State { get; private set; }
            /// <summary>
            /// Stored as a ulong, but values parsed in this class come from two bytes and stay at
            /// or below 65535.
            /// </summary>
            public ulong Gap { get; private set; }
            public TriggerLoggerSyncState SyncState { get; private set; }
            public Entity(TriggerLoggerChannelId newChan, bool newState, ulong newGap, TriggerLoggerSyncState syncState)
            {
                Channel = newChan;
                State = newState;
                Gap = newGap;
                SyncState = syncState;
            }
        }

        public ushort NumEntries { get; protected set; }
        public List<Entity> Entries { get; protected set; }

        public ReportResponse(byte[] payload) : base(MessageType.RSP, MessageClass.TriggerLogger, TriggerLoggerCommand.Report, payload)
        {
            NumEntries = BitConverter.ToUInt16(payload, 1);
            Entries = new List<Entity>();
            int idx = 3;
            for (int i = 0; i < NumEntries; i++)
            {
                // Bits 0 to 2 give the channel, bit 3 the state and bits 4 to 7 the sync state;
                // for example, 0x9A gives channel 2, state true and sync state 9.
                byte ChanData           = payload[idx];
                TriggerLoggerChannelId  newChan = (TriggerLoggerChannelId)(ChanData & 0x07);
                bool                    newState = Convert.ToBoolean((ChanData & 0x08) >> 3);
                TriggerLoggerSyncState  newState2 = (TriggerLoggerSyncState) ((ChanData & 0xF0) >> 4);
                ushort                  newGap = BitConverter.ToUInt16(payload, idx + 1);

                Entries.Add(new Entity(newChan, newState, newGap, newState2));

                // Entries are three bytes each, so N entries need a payload of 3 + 3N bytes or the
                // reads throw.
                idx += 3;
            }
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
