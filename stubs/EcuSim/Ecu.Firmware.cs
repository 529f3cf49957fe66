// Stand-in for the engine control unit (ECU): its side of a firmware update.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Comms.Messages.FirmwareUpdate;
using FENLAVIK.Models.Firmware;

namespace EcuSim
{
    partial class Ecu
    {
        /// <summary>
        /// Bytes the unit asks for per RegionDataGet.
        /// </summary>
        private const int PAGE_SIZE = 256;

        /// <summary>
        /// How long the unit waits for the program's answer to one of its requests.
        /// </summary>
        private const int FW_REPLY_TIMEOUT_MS = 5000;

        /// <summary>
        /// How long the bootloader waits for a flashing tool before the application starts again.
        /// </summary>
        private const int BOOTLOADER_MS = 10000;

        /// <summary>
        /// The unit's flash: the regions of the last image it received and checked.
        /// </summary>
        internal List<FWImageRegion> flash = new List<FWImageRegion>();

        /// <summary>
        /// StartFWUpdate: the unit takes over the line, asks the program for each region's info and
        /// then its data page by page, checks each region against its checksum and ends with a
        /// StatusReport. On success it keeps the regions and reports the image's firmware version.
        /// EnterBLMode: the unit acknowledges and sits silent in its bootloader, so the connection
        /// drops.
        /// </summary>
        private byte[] AnswerFirmwareUpdate(Request r)
        {
            byte[] p = r.Payload;
            if (r.Command == FirmwareUpdateCommand.EnterBLMode)
            {
                Log("EnterBLMode: bootloader for {0} s, answering nothing", BOOTLOADER_MS / 1000);
                Write(Reply(r, MessageStatus.Success));
                reporting = false;
                contacted = false;
                using (CancellationTokenSource window = new CancellationTokenSource(BOOTLOADER_MS))
                {
                    while (ReadFrame(window.Token) != null)
                    {
                    }
                }
                Log("bootloader: no flashing tool, the application starts again");
                return null;
            }
            if (r.Command != FirmwareUpdateCommand.StartFirmwareUpdate)
            {
                Log("FirmwareUpdate {0}: unsupported", r.Command);
                return Reply(r, MessageStatus.UnsupportedRequest);
            }

            // Region count, 8 spare bytes, then product (1-byte length), model, version and
            // firmware version (2-byte lengths).
            int count = p[0];
            string[] image = new string[4];
            for (int i = 0, at = 9; i < image.Length; i++)
            {
                int length = i == 0 ? p[at] : BitConverter.ToUInt16(p, at);
                at += i == 0 ? 1 : 2;
                image[i] = Encoding.ASCII.GetString(p, at, length);
                at += length;
            }
            Log("StartFWUpdate: {0} region(s) of {1} / {2} / {3}, firmware {4}", count, image[0], image[1], image[2], image[3]);
            Write(new StartFWUpdateResponse(Status(MessageStatus.Success)).ToArray());

            List<FWImageRegion> received = new List<FWImageRegion>();
            for (byte index = 0; index < count; index++)
            {
                Request info = Ask(new RegionInfoGetRequest(new byte[] { index }));
                if (info == null || info.Command == FirmwareUpdateCommand.StatusReport)
                {
                    return EndUpdate(info);
                }
                // Status, index, address, length, padding, checksum.
                uint address = BitConverter.ToUInt32(info.Payload, 2);
                byte[] data = new byte[BitConverter.ToUInt32(info.Payload, 6)];
                ushort checksum = BitConverter.ToUInt16(info.Payload, 11);
                for (int offset = 0; offset < data.Length; offset += PAGE_SIZE)
                {
                    int length = Math.Min(PAGE_SIZE, data.Length - offset);
                    Request page = Ask(new RegionDataGetRequest(new[] { index }.Concat(BitConverter.GetBytes(offset)).Concat(BitConverter.GetBytes(length)).ToArray()));
                    if (page == null || page.Command == FirmwareUpdateCommand.StatusReport)
                    {
                        return EndUpdate(page);
                    }
                    // Status, index, offset, length, data.
                    Array.Copy(page.Payload, 10, data, offset, length);
                }
                if (FWImageRegion.ComputeCrc(data) != checksum)
                {
                    Log("region {0}: checksum {1:X4}, expected {2:X4}", index, FWImageRegion.ComputeCrc(data), checksum);
                    return new StatusReportResponse(MessageStatus.FailedCRC).ToArray();
                }
                Log("region {0}: {1} bytes at 0x{2:X8}, checksum {3:X4} matches", index, data.Length, address, checksum);
                received.Add(new FWImageRegion(address, data, data.Length, index == count - 1));
            }

            flash = received;
            fwVersion = image[3];
            Log("firmware update done: firmware {0}", fwVersion);
            return new StatusReportResponse(MessageStatus.Success).ToArray();
        }

        /// <summary>
        /// An update ended early: the program stopped it with its own StatusReport (nothing to
        /// answer), or it did not answer in time.
        /// </summary>
        private byte[] EndUpdate(Request stop)
        {
            if (stop != null)
            {
                Log("firmware update stopped by the program: {0}", ((MessageStatus)stop.Payload[0]).Name);
                return null;
            }
            Log("firmware update failed: no answer from the program");
            return new StatusReportResponse(MessageStatus.Failure).ToArray();
        }

        /// <summary>
        /// Sends one of the unit's requests and waits for the program's answer to it, or for the
        /// program's StatusReport; null when neither comes in time. Other frames are dropped.
        /// </summary>
        private Request Ask(MessageFrame request)
        {
            Write(request.ToArray());
            using (CancellationTokenSource deadline = new CancellationTokenSource(FW_REPLY_TIMEOUT_MS))
            {
                Request reply;
                while ((reply = ReadFrame(deadline.Token)) != null)
                {
                    if (reply.Type == (byte)MessageType.RSP && reply.Class == MessageClass.FirmwareUpdate
                        && (reply.Command == (byte)request.Command || reply.Command == FirmwareUpdateCommand.StatusReport))
                    {
                        return reply;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The next frame of any type with a good CRC (ReadRequest keeps requests only), or null
        /// once the token is cancelled.
        /// </summary>
        private Request ReadFrame(CancellationToken token)
        {
            while (true)
            {
                int previous = -1;
                int current;
                while ((current = ReadByte(token)) >= 0 && !(previous == MessageFrame.StartOfFrame[0] && current == MessageFrame.StartOfFrame[1]))
                {
                    previous = current;
                }
                byte[] header = ReadBytes(5, token);
                byte[] payload = header == null ? null : ReadBytes(BitConverter.ToUInt16(header, 0), token);
                byte[] crc = payload == null ? null : ReadBytes(2, token);
                if (crc == null)
                {
                    return null;
                }
                byte[] covered = new byte[] { header[2], header[3], header[4] }.Concat(payload).ToArray();
                if (BitConverter.ToUInt16(crc, 0) == MessageFrame.ComputeCrc(covered))
                {
                    return new Request { Type = header[2], Class = header[3], Command = header[4], Payload = payload };
                }
            }
        }
    }
}
