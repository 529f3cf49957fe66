using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;

namespace FENLAVIK.Comms.Messages.FirmwareUpdate
{
    public class StartFWUpdateRequest : MessageRequest
    {
        private Models.Firmware.FWImageFile fwFile;
        /// <summary>
        /// Payload is the region count byte, eight zero bytes, the product name with a 1-byte
        /// length, then model, version and firmware version, each with a 2-byte length. Names "AB",
        /// "M", "V", "F" give 1 + 8 + 3 + 3×3 = 21 bytes.
        /// </summary>
        public StartFWUpdateRequest(Models.Firmware.FWImageFile fwFile) : base(
            MessageType.REQ,
            MessageClass.FirmwareUpdate,
            FirmwareUpdateCommand.StartFirmwareUpdate)
        {
            // build the payload to hold
            // 1 bye region count
            // 8 bytes padding
            // lengths of each string
            // bytes for each string

            this.fwFile = fwFile;

            List<byte> payload = new List<byte>();

            Models.DeviceDataInformationModel deviceInfo = fwFile.FWInformation;
            // first byte holds the number of regions contained in the file
            payload.Add((byte)fwFile.FirmwareData.GetNumberOfRegions());
            // 8 byte padding
            payload.AddRange(new byte[8]);

            // length prefixed values containing
            // product name
            payload.Add((byte)deviceInfo.ProductName.Length); // cast can be done, string length<255
            // Encoding.ASCII turns any non-ASCII character into '?'.
            payload.AddRange(Encoding.ASCII.GetBytes(deviceInfo.ProductName));
            // model name
            payload.AddRange(BitConverter.GetBytes((Int16)(byte)deviceInfo.ModelName.Length)); // cast can be done, string length<255
            payload.AddRange(Encoding.ASCII.GetBytes(deviceInfo.ModelName));
            // device version name
            payload.AddRange(BitConverter.GetBytes((Int16)(byte)deviceInfo.Version.Length)); // cast can be done, string length<255
            payload.AddRange(Encoding.ASCII.GetBytes(deviceInfo.Version));
            // fw version
            payload.AddRange(BitConverter.GetBytes((Int16)(byte)deviceInfo.FWVersion.Length)); // cast can be done, string length<255
            payload.AddRange(Encoding.ASCII.GetBytes(deviceInfo.FWVersion));

            Payload.AddRange(payload.ToArray());
        }

        public override T Accept<T>(IMessageVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
