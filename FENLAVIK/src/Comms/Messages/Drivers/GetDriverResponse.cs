/*
 * Parses a driver read reply: the whole payload goes to the entity response base, and the
 * constructor then cuts out the serialized driver bytes that a length field inside the payload
 * describes.
 */
using System;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace FENLAVIK.Comms.Messages.Drivers
{
    public class GetDriverResponse : EntityMessageResponse
    {
        public byte[] SerializedDriver { get; private set; }

        public GetDriverResponse(byte[] payload) :
            base(MessageType.RSP, MessageClass.Drivers, DriversCommand.GetDriver, payload)
        {
            // The two bytes at offsets 3 and 4 give the driver length in machine byte order, which
            // is little-endian on common platforms; for example 0x10 0x00 gives 16, so bytes 5 to
            // 20 are copied.
            var size = BitConverter.ToUInt16(payload, 3);
            
            SerializedDriver = new byte[size];
            Array.Copy(payload, 5, SerializedDriver, 0, size);
        }

        public override string ToString()
        {
            return base.ToString() + " " + Command?.ToString() + " " + Id;
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
