/*
 * Builds the write request for one driver: the model is serialized and appended to the request
 * payload as a two-byte length followed by the serialized bytes, and the driver Id goes to the
 * entity request base as the target.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using System;
using System.Collections.Generic;
using System.Linq;
using FENLAVIK.Models.Data.Driver;

namespace FENLAVIK.Comms.Messages.Drivers
{
    public class SetDriverRequest : EntityMessageRequest
    {
        public ushort Size { get; private set; }

        public DriverModel DriverModel { get; private set; }

        public SetDriverRequest(DriverModel driver) : base(MessageType.REQ, MessageClass.Drivers, DriversCommand.SetDriver, driver.Id)
        {
            DriverModel = driver;
            
            var serializeDriver = driver.Serialize();
            // Size is the serialized length cast to ushort; a 300-byte driver gives the prefix
            // 0x2C 0x01 in little-endian order, and lengths above 65535 cannot be represented in
            // this field.
            Size = (ushort)serializeDriver.Count();
            var rawPayload = new List<byte>();
            rawPayload.AddRange(BitConverter.GetBytes(Size));
            rawPayload.AddRange(serializeDriver);
            Payload.AddRange(rawPayload.ToArray());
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
