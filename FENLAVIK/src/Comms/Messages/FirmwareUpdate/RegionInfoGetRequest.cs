using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;

namespace FENLAVIK.Comms.Messages.FirmwareUpdate
{
    public class RegionInfoGetRequest : MessageRequest
    {
        public int RegionIdx
        {
            get;
            private set;
        }

        /// <summary>
        /// Constructs a region data getter request where the sole
        /// argument is the integer identifying the region, this is ECU dependent
        /// and must be looked up and assigned to the payload of the packet
        /// </summary>
        /// <param name="payload"></param>
        public RegionInfoGetRequest(byte[] payload) : base(
            MessageType.REQ,
            MessageClass.FirmwareUpdate,
            FirmwareUpdateCommand.RegionInfoGet)
        {
            // One byte limits region indexes to 0..255.
            this.RegionIdx = payload[0];
            Payload.Add(payload[0]);
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
