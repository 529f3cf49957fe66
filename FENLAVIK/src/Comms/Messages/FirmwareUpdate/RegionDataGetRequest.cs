using System.Collections.Generic;
using System.Linq;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using System;

namespace FENLAVIK.Comms.Messages.FirmwareUpdate
{
    /// <summary>
    /// This object contains the data to be transmitted for a given region
    /// and at a given offset, of a given length
    /// </summary>
    public class RegionDataGetRequest : MessageRequest
    {
        public int RegionIdx
        {
            get;
            private set;
        }
        public UInt32 Offset
        {
            get;
            private set;
        }
        public UInt32 Length
        {
            get;
            private set;
        }

        /// <summary>
        /// Constructs a data packet suitable for ECU, this means 
        /// the payload of the packet contains these axactly in this order:
        /// 
        /// Index of the region being downloaded
        /// Offset within the region to read out
        /// Length of the page to be read
        /// </summary>
        /// <param name="payload"></param>
        public RegionDataGetRequest(byte[] payload) : base(
            MessageType.REQ,
            MessageClass.FirmwareUpdate,
            FirmwareUpdateCommand.RegionDataGet)
        {
            // The index is a single byte, so RegionIdx ranges 0..255.
            this.RegionIdx = payload[0];
            Offset = BitConverter.ToUInt32(payload, 1);
            Length = BitConverter.ToUInt32(payload, 5);
            Payload.AddRange(payload.Take(9).ToArray());
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
