/*
 * Decodes the SetState reply and works out the reporting protocol version from the payload length
 * alone. A one-byte reply means V1 with an empty map. A longer reply is V2 and carries a count
 * followed by id/type links.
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
    /// <summary>
    /// Reporting protocol versions. SendReportResponse switches on these: it reads V1 reports as
    /// counted id/value pairs and V2 reports in the order of known id/type links.
    /// </summary>
    public enum ReportingVersion
    {
        V1, V2
    }
    public class SetStateResponse : MessageResponse
    {
        public ReportingVersion ProtoVersion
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

        public SetStateResponse(byte[] payload) : base(
            MessageType.RSP,
            MessageClass.Reporting,
            ReportingCommand.SetState,
            payload)
        {
            // Only the length decides the version. A one-byte reply carries nothing beyond its
            // leading byte, so NumberOfLinks stays 0.
            if (payload.Length == 1) // this is FENLAVIK protocol version 1
            {
                ProtoVersion = ReportingVersion.V1;
                EntityMap = new List<Entity>();
            }
            else // V2 case, we know the entity ids mapping
            {
                ProtoVersion = ReportingVersion.V2;
                NumberOfLinks = BitConverter.ToUInt16(payload, 1);
                EntityMap = new List<Entity>(NumberOfLinks);

                Entity entity;

                // Entries are three bytes each starting at offset 3, so a count of 3 reads entries
                // at 3, 6 and 9 and needs a 12-byte payload.
                int offset = 3; // skip status and # of entries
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
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }


        public struct Entity
        {
            public ushort id; // id of signals/settings
            public byte type; // @see Models.Data.ReportedDataType
        }
    }
}
