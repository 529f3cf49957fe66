/*
 * Builds or wraps the reply that carries one slice of a firmware image region. The outgoing
 * constructor copies length bytes from the region data at offset and puts a nine-byte header in
 * front: region index, offset and length. The byte-array constructor only passes the received
 * payload to the base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Status;

namespace FENLAVIK.Comms.Messages.FirmwareUpdate
{
    public class RegionDataGetResponse : MessageResponse
    {
        public UInt32 Length { get; private set; }
        public UInt32 Offset { get; private set; }
        public int RegionIndex { get; private set; }
        public Models.Firmware.FWImageRegion Region { get; private set; }

        public RegionDataGetResponse(byte regionIdx, uint offset, uint length, Models.Firmware.FWImageRegion fwRegion) : base(
            MessageType.RSP,
            MessageClass.FirmwareUpdate,
            FirmwareUpdateCommand.RegionDataGet,
            MessageStatus.Success)
        {
            // status and enablement is already set in base class
            // now just append the needed options
            this.RegionIndex = regionIdx;
            this.Length = length;
            this.Offset = offset;
            this.Region = fwRegion;

            // copy the needed content
            if ((long)offset > fwRegion.data.Length || (long)length > fwRegion.data.Length - (long)offset)
            {
                throw new ArgumentOutOfRangeException(nameof(length), "Requested range exceeds region " + regionIdx + " data");
            }
            byte[] regionData = new byte[length];
            // The copy runs only after the range check passes, so a bad range throws before any
            // payload is built.
            Array.Copy(fwRegion.data, offset, regionData, 0, length);
            // add header
            List<byte> payload = new List<byte>();
            // The header is one index byte, then offset and length as four-byte BitConverter
            // values, so the copied data starts at byte 9.
            payload.Add(regionIdx);
            payload.AddRange(BitConverter.GetBytes(offset));
            payload.AddRange(BitConverter.GetBytes(length));
            // append the new payload
            payload.AddRange(regionData);

            Payload.AddRange(payload.ToArray());

            // Logs each slice to the console as it is built.
            Console.Out.WriteLine("[FW UPDATE] Sending region " + regionIdx+ " offset: "+offset);
        }
        public RegionDataGetResponse(byte[] payload) : base(
            MessageType.RSP,
            MessageClass.FirmwareUpdate,
            FirmwareUpdateCommand.RegionDataGet,
            payload)
        {
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
