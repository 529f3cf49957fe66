/*
 * Builds a Reporting SetSpecialCfg request that sets a report frequency and the list of ids to
 * report.
 */
using System;
using System.Collections.Generic;

namespace FENLAVIK.Comms.Messages.Reporting
{
    public class SetSpecialCfgRequest : MessageRequest
    {
        public byte Frequency
        {
            get;
            private set;
        }

        public List<ushort> ReportedIds
        {
            get;
            private set;
        }

        public SetSpecialCfgRequest(byte frequency, List<ushort> reportedIds)
            : base(
                Enumerations.Type.MessageType.REQ,
                Enumerations.Class.MessageClass.Reporting,
                Enumerations.Commands.ReportingCommand.SetSpecialCfg)
        {
            Frequency = frequency;
            // The caller's list is stored by reference. Changes made to it later show in
            // ReportedIds but not in the payload already built below.
            ReportedIds = reportedIds;

            List<byte> payload = new List<byte>();

            payload.Add(frequency);
            // The layout is one frequency byte, a two-byte id count, then two bytes per id. For
            // example, frequency 10 with ids 1 and 2 gives a seven-byte payload.
            payload.AddRange(BitConverter.GetBytes((UInt16)ReportedIds.Count));
            foreach (UInt16 id in ReportedIds)
            {
                payload.AddRange(BitConverter.GetBytes(id));
            }

            Payload.AddRange(payload);
        }

        public SetSpecialCfgRequest(byte[] payload) : base(
            Enumerations.Type.MessageType.REQ,
            Enumerations.Class.MessageClass.Reporting,
            Enumerations.Commands.ReportingCommand.SetSpecialCfg)
        {
        }


        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
