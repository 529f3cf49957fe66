/*
 * Base for response messages about one entity: hands the raw payload to the base and reads the
 * entity id from payload bytes 1 and 2.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using System;

namespace FENLAVIK.Comms.Messages
{
    public abstract class EntityMessageResponse : MessageResponse, IEntityMessageResponse
    {

        public UInt16 Id { get; set; }

        public EntityMessageResponse(
            MessageType messageType,
            MessageClass messageClass,
            MessageCommand commandId,
            byte[] payload)
            : base(messageType, messageClass, commandId, payload)
        {
            // Offset 1 skips the payload's first byte, and a payload shorter than three bytes
            // makes ToUInt16 throw.
            Id = BitConverter.ToUInt16(payload, 1);
        }

    }
}
