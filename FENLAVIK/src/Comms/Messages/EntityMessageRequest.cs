/*
 * Base for request messages aimed at one entity: the constructor stores the 16-bit id and appends
 * its two bytes after whatever payload the base constructor built.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using System;

namespace FENLAVIK.Comms.Messages
{
    public abstract class EntityMessageRequest : MessageRequest, IEntityMessageRequest
    {

        public UInt16 Id { get; set; }

        public EntityMessageRequest(
            MessageType messageType,
            MessageClass messageClass,
            MessageCommand commandId,
            UInt16 id)
            : base(messageType, messageClass, commandId)
        {
            Id = id;
            // BitConverter uses host byte order, so on a little-endian machine id 0x0102 appends
            // 0x02 then 0x01.
            Payload.AddRange(BitConverter.GetBytes(id));
        }

    }
}
