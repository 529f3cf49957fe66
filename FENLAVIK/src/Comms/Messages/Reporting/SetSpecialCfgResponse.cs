/*
 * Decodes the SetSpecialCfg reply: a frequency byte at offset 1, a link count at offset 2, then
 * one three-byte entry per link that pairs a two-byte id with a type byte.
 */
using System;
using System.Collections.Generic;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.Enumerations;

namespace FENLAVIK.Comms.Messages.Reporting
{
    public class SetSpecialCfgResponse : MessageResponse
    {
        public int Frequency
        {
            get;
            private set;
        }

        public int NumberOfLinks
        {
            get;
            private set;
        }

        public List<Entity> EntityMap
        {
            get;
            private set;
        }

        public SetSpecialCfgResponse(byte[] payload) : base(
            MessageType.RSP,
            MessageClass.Reporting,
            ReportingCommand.SetSpecialCfg,
            payload)
        {

            Frequency = payload[1];
            NumberOfLinks = BitConverter.ToUInt16(payload, 2);

            // The list is pre-sized to the link count, which only sets its capacity.
            EntityMap = new List<Entity>(NumberOfLinks);

            Entity entity;

            // Entry i starts at 4 + 3*i, so a count of 2 needs a 10-byte payload.
            int offset = 4; // starting payload

            // There is no length check here, so a payload shorter than the count implies throws
            // from BitConverter or the array indexer.
            for (int i = 0; i < NumberOfLinks; i++)
            {
                entity = new Entity();
                entity.id = BitConverter.ToUInt16(payload, offset);
                offset += 2;
                entity.type = payload[offset];
                offset++;

                EntityMap.Add(entity);
            }
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
        /// <summary>
        /// One id-to-type link as reported in the reply.
        /// </summary>
        public struct Entity
        {
            public ushort id;
            public byte type;
        }
    }
}
