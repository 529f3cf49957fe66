using System;
using System.Collections.Generic;
using System.Linq;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Status;

namespace FENLAVIK.Comms.Messages.FirmwareUpdate
{
    /// <summary>
    ///  Message sent in the firmware update process, indicating regions found
    /// inside of the firmware image file
    /// This is the first message sent for each of these regions
    /// so user knows the total length and crc for the appropriate region
    /// </summary>
    public class RegionInfoGetResponse : MessageResponse
    {
        /// <summary>
        /// builds the appropriate object filling in the right fields based on the arguments passed
        /// </summary>
        public RegionInfoGetResponse(byte regionIdx, Models.Firmware.FWImageRegion fwRegion) : base(
            MessageType.RSP,
            MessageClass.FirmwareUpdate,
            FirmwareUpdateCommand.RegionInfoGet,
            MessageStatus.Success)
        {
            List<byte> payload = new List<byte>();

            payload.Add(regionIdx);
            // The casts keep only the low 32 bits of address and length and the low 8 bits of
            // padding.
            payload.AddRange(BitConverter.GetBytes((UInt32)fwRegion.StartAddress));
            payload.AddRange(BitConverter.GetBytes((UInt32)fwRegion.data.Length));
            payload.Add((byte)fwRegion.PaddingBytes);
            payload.AddRange(BitConverter.GetBytes(fwRegion.Crc));

            Payload.AddRange(payload.ToArray());
        }

        /// <summary>
        /// Parsing adds no fields beyond what the base class reads.
        /// </summary>
        public RegionInfoGetResponse(byte[] payload) : base(
            MessageType.RSP,
            MessageClass.FirmwareUpdate,
            FirmwareUpdateCommand.RegionInfoGet,
            payload)
        {
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
