// Stand-in for the engine control unit (ECU): reads the program's request frames from the serial
// port and answers them from a DeviceDataModel loaded from a DEF file, using the program's own frame
// layout, CRC and response classes. Replies follow EchoResponseBuilder (the program's offline echo).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.DataLog;
using FENLAVIK.Comms.Messages.Drivers;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Comms.Messages.Reporting;
using FENLAVIK.Comms.Messages.Sys;
using FENLAVIK.Comms.Messages.Tables;
using FENLAVIK.Models;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Table;
using TriggerLogger = FENLAVIK.Comms.Messages.TriggerLogger;

namespace EcuSim
{
    /// <summary>
    /// One simulated unit. Tables and drivers live in the model and take the program's writes, so
    /// GetTable, GetDriver and the hashes reflect them; StoreInNVM only acknowledges.
    /// </summary>
    partial class Ecu
    {
        /// <summary>
        /// 10 Hz reports, as ProtocolService.ECU_FREQ_MS. With reporting off an empty report goes
        /// out after a second of silence, because the program reconnects after 3 s without a frame
        /// it counts (a SendAck does not count: SendAckResponse is typed REQ, so its CRC fails).
        /// </summary>
        private const int REPORT_PERIOD_MS = 100;
        private const int KEEP_ALIVE_MS = 1000;

        private readonly DeviceDataModel model;
        private readonly string uuid;
        private readonly bool sendHash;
        private readonly DateTime started = DateTime.UtcNow;
        private readonly object writeLock = new object();

        private Stream port;
        private DateTime lastWrite = DateTime.MinValue;
        private volatile bool contacted;
        private volatile bool reporting;

        /// <summary>
        /// The links reported, in report order; each follows its own sine unless the unit's own
        /// state holds a value for it (see stateValues).
        /// </summary>
        private readonly DataLinkModel[] links;

        /// <summary>
        /// Link values set by the unit's own state (status links, the throttle model), reported in
        /// place of the link's sine.
        /// </summary>
        internal readonly System.Collections.Concurrent.ConcurrentDictionary<ushort, float> stateValues = new System.Collections.Concurrent.ConcurrentDictionary<ushort, float>();

        /// <summary>
        /// The firmware version GetECUInfo reports.
        /// </summary>
        private string fwVersion;

        private class Request
        {
            public byte Type, Class, Command;
            public byte[] Payload;
        }

        public Ecu(DeviceDataModel model, string uuid, bool sendHash)
        {
            this.model = model;
            this.uuid = uuid;
            this.sendHash = sendHash;
            links = model.AllDataLinks.Values.Where(l => l.Id != model.DUMMY_DATA_LINK_ID).OrderBy(l => l.Id).ToArray();
            fwVersion = model.VersionInformation.FWVersion;
        }

        /// <summary>
        /// Answers on a byte stream (a serial port's BaseStream, or any duplex stream) until the
        /// token is cancelled or the stream fails. A read that times out throws TimeoutException.
        /// </summary>
        public void Run(Stream stream, CancellationToken token)
        {
            port = stream;
            Thread streamer = new Thread(() => StreamLoop(token)) { IsBackground = true };
            streamer.Start();

            while (!token.IsCancellationRequested)
            {
                Request request;
                try
                {
                    request = ReadRequest(token);
                }
                catch (IOException e)
                {
                    // For instance the pty's other end went away, or a second reader took the bytes.
                    Log("read failed, stopping: {0}", e.Message);
                    return;
                }
                if (request == null)
                {
                    continue;
                }
                byte[] reply;
                try
                {
                    reply = Answer(request);
                }
                catch (Exception e)
                {
                    Log("error answering {0}/{1}: {2}", request.Class, request.Command, e.Message);
                    reply = Reply(request, MessageStatus.Failure);
                }
                if (reply != null)
                {
                    Write(reply);
                }
            }
        }

        #region Reading

        /// <summary>
        /// Syncs on "ME" as AbstractDeviceChannel.ReadMessageAsync does, then reads length, type,
        /// class, command, payload and CRC. Frames with a bad CRC and non-request frames are dropped.
        /// </summary>
        private Request ReadRequest(CancellationToken token)
        {
            int previous = -1;
            int current;
            while ((current = ReadByte(token)) >= 0 && !(previous == MessageFrame.StartOfFrame[0] && current == MessageFrame.StartOfFrame[1]))
            {
                previous = current;
            }
            byte[] header = ReadBytes(5, token);
            if (header == null)
            {
                return null;
            }
            byte[] payload = ReadBytes(BitConverter.ToUInt16(header, 0), token);
            byte[] crc = ReadBytes(2, token);
            if (payload == null || crc == null)
            {
                return null;
            }

            Request request = new Request { Type = header[2], Class = header[3], Command = header[4], Payload = payload };
            byte[] covered = new byte[] { request.Type, request.Class, request.Command }.Concat(payload).ToArray();
            if (BitConverter.ToUInt16(crc, 0) != MessageFrame.ComputeCrc(covered))
            {
                Log("dropped frame {0}/{1} with a bad CRC", request.Class, request.Command);
                return null;
            }
            return request.Type == (byte)MessageType.REQ ? request : null;
        }

        private int ReadByte(CancellationToken token)
        {
            byte[] one = ReadBytes(1, token);
            return one == null ? -1 : one[0];
        }

        /// <summary>
        /// Null when stopped while waiting.
        /// </summary>
        private byte[] ReadBytes(int count, CancellationToken token)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                if (token.IsCancellationRequested)
                {
                    return null;
                }
                try
                {
                    read += port.Read(buffer, read, count - read);
                }
                catch (TimeoutException)
                {
                }
            }
            return buffer;
        }

        #endregion

        #region Answers

        /// <summary>
        /// The reply's wire bytes, or null where the program expects none (SetState off, the
        /// lifesign, DBW duty).
        /// </summary>
        private byte[] Answer(Request r)
        {
            byte cls = r.Class;
            byte cmd = r.Command;
            byte[] p = r.Payload;
            contacted = true;

            if (cls == MessageClass.Sys)
            {
                if (cmd == (byte)SysCommand.GetECUInfo)
                {
                    // A (re)connecting program turns reporting on itself once it has loaded.
                    reporting = false;
                    Log("GetECUInfo");
                    return new GetECUInfoResponse(Status(MessageStatus.Success).Concat(Encoding.UTF8.GetBytes(Info())).ToArray()).ToArray();
                }
                if (cmd == (byte)SysCommand.GetHash)
                {
                    HashReqMode mode = p.Length > 0 ? (HashReqMode)p[0] : HashReqMode.OVERALL;
                    Log("GetHash {0}", mode);
                    return new GetHashResponse(HashPayload(mode)).ToArray();
                }
                if (cmd == (byte)SysCommand.SetRTC && p.Length >= 6)
                {
                    Log("SetRTC {0:00}.{1:00}.{2} {3:00}:{4:00}", p[0], p[1], BitConverter.ToUInt16(p, 2), p[4], p[5]);
                    // The unit's clock holds the time set; its links report it from now on.
                    DataLinkKey[] clock = { DataLinkKey.DAY, DataLinkKey.MONTH, DataLinkKey.YEAR, DataLinkKey.HOUR, DataLinkKey.MIN };
                    float[] set = { p[0], p[1], BitConverter.ToUInt16(p, 2), p[4], p[5] };
                    for (int k = 0; k < clock.Length; k++)
                    {
                        if (LinkByKey(clock[k]) is ushort id) stateValues[id] = set[k];
                    }
                    return new SetRTCResponse(Status(MessageStatus.Success)).ToArray();
                }
                return AnswerSys(r);
            }
            else if (cls == MessageClass.Reporting)
            {
                if (cmd == ReportingCommand.SetState && p.Length > 0)
                {
                    reporting = p[0] != 0;
                    Log("SetState {0}", reporting ? "on: V1 reports at 10 Hz" : "off");
                    // Only SetState(true) expects a reply; a status-only payload means V1.
                    return reporting ? new SetStateResponse(Status(MessageStatus.Success)).ToArray() : null;
                }
                if (cmd == ReportingCommand.SendAck)
                {
                    // The program's lifesign every 1.5 s; nothing to answer.
                    return null;
                }
            }
            else if (cls == MessageClass.Tables && p.Length >= 2)
            {
                return AnswerTable(r, BitConverter.ToUInt16(p, 0));
            }
            else if (cls == MessageClass.Drivers)
            {
                if (cmd == DriversCommand.GetCanReservedIds)
                {
                    Log("GetCanReservedIds");
                    return new GetCanReservedIdsResponse(new byte[] { MessageStatus.Success, 0 }).ToArray();
                }
                if (p.Length >= 2)
                {
                    return AnswerDriver(r, BitConverter.ToUInt16(p, 0));
                }
            }
            else if (cls == MessageClass.DataLog)
            {
                return AnswerDataLog(r);
            }
            else if (cls == MessageClass.TriggerLogger)
            {
                return AnswerTriggerLogger(r);
            }
            else if (cls == MessageClass.DBW)
            {
                return AnswerDBW(r);
            }
            else if (cls == MessageClass.Faults)
            {
                return AnswerFaults(r);
            }
            else if (cls == MessageClass.FirmwareUpdate)
            {
                return AnswerFirmwareUpdate(r);
            }

            Log("request {0}/{1}: unsupported", cls, cmd);
            return Reply(r, MessageStatus.UnsupportedRequest);
        }

        private byte[] AnswerTable(Request r, ushort id)
        {
            byte cmd = r.Command;
            byte[] p = r.Payload;
            TableModel table = model.GetTableModel(id);
            if (table == null)
            {
                Log("table {0}: unknown", id);
                return Reply(r, MessageStatus.InvalidParam);
            }

            try
            {
                if (cmd == TablesCommand.GetTable)
                {
                    Log("GetTable {0} {1}", id, table.Name);
                    return new GetTableResponse(Entity(id, Sized(table.Serialize()))).ToArray();
                }
                if (cmd == TablesCommand.SetTable)
                {
                    Log("SetTable {0} {1}", id, table.Name);
                    table.Deserialize(p.Skip(4).Take(BitConverter.ToUInt16(p, 2)).ToArray());
                    return new SetTableResponse(Entity(id)).ToArray();
                }
                if (cmd == TablesCommand.SetDataAtOffsets)
                {
                    return new SetTableDataResponse(SetDataAtOffsets(table, p)).ToArray();
                }
                if (cmd == TablesCommand.StoreInNVM)
                {
                    Log("StoreInNVM table {0} {1}", id, table.Name);
                    return new StoreTableResponse(Entity(id)).ToArray();
                }
            }
            catch (ArgumentException e)
            {
                Log("table {0}: {1}", id, e.Message);
                return Reply(r, MessageStatus.InvalidParam);
            }

            Log("table request {0} for {1}: unsupported", cmd, id);
            return Reply(r, MessageStatus.UnsupportedRequest);
        }

        private byte[] AnswerDriver(Request r, ushort id)
        {
            byte cmd = r.Command;
            byte[] p = r.Payload;
            var driver = model.GetDriverModel(id);
            if (driver == null)
            {
                Log("driver {0}: unknown", id);
                return Reply(r, MessageStatus.InvalidParam);
            }

            // The unit's custom CAN links (the program's CustomCanEditSession reads them) follow the
            // messages it holds: on while one is enabled; the stand-in has no CAN bus, so there is
            // no traffic, message state or error.
            void CustomCanState()
            {
                if (id != FENLAVIK.Models.Data.Driver.DriverModel.DRV_CUSTOM_CAN_ID) return;
                var config = FENLAVIK.Models.Data.CustomCan.CustomCanConfig.Decode(driver.GetPrivateData());
                stateValues[2332] = config.RxMessages.Any(m => m.Enabled) || config.TxMessages.Any(m => m.Enabled) ? 1 : 0;
                foreach (ushort link in new ushort[] { 2331, 2333, 2334, 2335 }) stateValues[link] = 0;
            }

            if (cmd == DriversCommand.GetDriver)
            {
                Log("GetDriver {0} {1}", id, driver.Name);
                CustomCanState();
                return new GetDriverResponse(Entity(id, Sized(driver.Serialize()))).ToArray();
            }
            if (cmd == DriversCommand.SetDriver)
            {
                Log("SetDriver {0} {1}", id, driver.Name);
                byte[] serialized = p.Skip(4).Take(BitConverter.ToUInt16(p, 2)).ToArray();
                // Deserialize reads past the end of a short frame; such a frame is refused.
                if (serialized.Length < driver.Serialize().Length)
                {
                    return Reply(r, MessageStatus.InvalidParam);
                }
                driver.Deserialize(serialized);
                CustomCanState();
                return new SetDriverResponse(Entity(id)).ToArray();
            }
            if (cmd == DriversCommand.StoreInNVM)
            {
                Log("StoreInNVM driver {0} {1}", id, driver.Name);
                return new StoreDriverResponse(Entity(id)).ToArray();
            }

            Log("driver request {0} for {1}: unsupported", cmd, id);
            return Reply(r, MessageStatus.UnsupportedRequest);
        }

        /// <summary>
        /// Request: id, element, count, then per entry an offset and its floats (the program sends
        /// one float each). The values go into the table and are echoed as EchoResponseBuilder does:
        /// status, id, element, count, then per entry the offset and its first float.
        /// </summary>
        private byte[] SetDataAtOffsets(TableModel table, byte[] p)
        {
            ElementType element = (ElementType)p[2];
            int count = BitConverter.ToUInt16(p, 3);
            int floats = count == 0 ? 1 : ((p.Length - 5) / count - 2) / 4;
            if (floats < 1 || p.Length != 5 + count * (2 + 4 * floats))
            {
                throw new ArgumentException("malformed SetDataAtOffsets");
            }

            int[] offsets = new int[count];
            List<float[]> values = new List<float[]>();
            int index = 5;
            for (int i = 0; i < count; i++)
            {
                offsets[i] = BitConverter.ToUInt16(p, index);
                index += 2;
                float[] value = new float[floats];
                for (int j = 0; j < floats; j++, index += 4)
                {
                    value[j] = BitConverter.ToSingle(p, index);
                }
                values.Add(value);
            }
            table.Deserialize(element, offsets, values);
            Log("SetDataAtOffsets table {0} {1}: {2} value(s) of {3}", table.Id, table.Name, count, element);

            List<byte> reply = new List<byte>(Entity(table.Id));
            reply.Add((byte)element);
            reply.AddRange(BitConverter.GetBytes((ushort)count));
            for (int i = 0; i < count; i++)
            {
                reply.AddRange(BitConverter.GetBytes((ushort)offsets[i]));
                reply.AddRange(BitConverter.GetBytes(values[i][0]));
            }
            return reply.ToArray();
        }

        /// <summary>
        /// "product\0model\0version\0fwVersion\0uuid\0hash\0features\0", as GetECUInfoResponse
        /// splits it; an empty hash means none.
        /// </summary>
        private string Info()
        {
            DeviceDataInformationModel info = model.VersionInformation;
            string hash = sendHash ? model.GetOverallHash().ToString("X4") : "";
            return string.Join("\0", info.ProductName, info.ModelName, info.Version, fwVersion, uuid, hash, Features(), "");
        }

        /// <summary>
        /// Status, mode, overall hash as DeviceDataModel.GetOverallHash; DETAILED adds the count and
        /// an id/hash pair per driver and table.
        /// </summary>
        private byte[] HashPayload(HashReqMode mode)
        {
            List<byte> payload = new List<byte>(Status(MessageStatus.Success));
            payload.Add((byte)mode);
            payload.AddRange(BitConverter.GetBytes(model.GetOverallHash()));
            if (mode == HashReqMode.DETAILED)
            {
                List<ushort> ids = model.AllDrivers.Keys.Concat(model.AllTables.Keys).ToList();
                payload.AddRange(BitConverter.GetBytes((ushort)ids.Count));
                foreach (ushort id in ids)
                {
                    payload.AddRange(BitConverter.GetBytes(id));
                    payload.AddRange(BitConverter.GetBytes(model.GetHashForId(id)));
                }
            }
            return payload.ToArray();
        }

        private static byte[] Status(MessageStatus status)
        {
            return new byte[] { status };
        }

        /// <summary>
        /// Success, the entity id, then the rest.
        /// </summary>
        private static byte[] Entity(ushort id, params byte[] rest)
        {
            return Status(MessageStatus.Success).Concat(BitConverter.GetBytes(id)).Concat(rest).ToArray();
        }

        /// <summary>
        /// A serialized table or driver behind its 2-byte length.
        /// </summary>
        private static byte[] Sized(byte[] serialized)
        {
            return BitConverter.GetBytes((ushort)serialized.Length).Concat(serialized).ToArray();
        }

        /// <summary>
        /// A reply of the request's class and command carrying only a status. Table and driver
        /// requests get their id back plus three zero bytes, so every entity reply class of the
        /// program can read it (an empty table, driver or offset list).
        /// </summary>
        private static byte[] Reply(Request r, MessageStatus status)
        {
            List<byte> payload = new List<byte>(Status(status));
            bool entity = (r.Class == MessageClass.Tables || (r.Class == MessageClass.Drivers && r.Command != DriversCommand.GetCanReservedIds));
            if (entity && r.Payload.Length >= 2)
            {
                payload.AddRange(r.Payload.Take(2));
                payload.AddRange(new byte[3]);
            }
            return Encode(MessageType.RSP, r.Class, r.Command, payload.ToArray());
        }

        /// <summary>
        /// The layout of MessageFrame.ToArray for any class and command byte, including those the
        /// program has no message class for.
        /// </summary>
        private static byte[] Encode(byte type, byte cls, byte cmd, byte[] payload)
        {
            byte[] covered = new byte[] { type, cls, cmd }.Concat(payload).ToArray();
            return MessageFrame.StartOfFrame
                .Concat(BitConverter.GetBytes((ushort)payload.Length))
                .Concat(covered)
                .Concat(BitConverter.GetBytes(MessageFrame.ComputeCrc(covered)))
                .ToArray();
        }

        #endregion

        #region Reports

        /// <summary>
        /// Once the program has sent its first request: V1 reports at 10 Hz while reporting is on,
        /// else an empty V1 report after each second of silence to keep the line busy.
        /// </summary>
        private void StreamLoop(CancellationToken token)
        {
            while (!token.WaitHandle.WaitOne(REPORT_PERIOD_MS))
            {
                if (!contacted)
                {
                    continue;
                }
                TickDataLog();
                TickFaults();
                TickTriggerLogger();
                if (reporting)
                {
                    Write(new SendReportResponse(ReportPayload(links), ReportingVersion.V1, null).ToArray());
                }
                else if ((DateTime.UtcNow - lastWrite).TotalMilliseconds >= KEEP_ALIVE_MS)
                {
                    Write(new SendReportResponse(ReportPayload(new DataLinkModel[0]), ReportingVersion.V1, null).ToArray());
                }
            }
        }

        /// <summary>
        /// V1: status, count, then id and float per link, as LiveValue gives them.
        /// </summary>
        private byte[] ReportPayload(DataLinkModel[] reported)
        {
            List<byte> payload = new List<byte>(Status(MessageStatus.Success));
            payload.AddRange(BitConverter.GetBytes((ushort)reported.Length));
            foreach (DataLinkModel link in reported)
            {
                payload.AddRange(BitConverter.GetBytes(link.Id));
                payload.AddRange(BitConverter.GetBytes(LiveValue(link.Id)));
            }
            return payload.ToArray();
        }

        /// <summary>
        /// The link's value now: the one the unit's state holds, else the link's own slow sine
        /// between 10 % and 90 % of its range (0..100 when the DEF gives none); 0 for a link the
        /// unit does not report.
        /// </summary>
        internal float LiveValue(ushort id)
        {
            float held;
            if (stateValues.TryGetValue(id, out held))
            {
                return held;
            }
            int i = Array.FindIndex(links, l => l.Id == id);
            if (i < 0)
            {
                return 0;
            }
            float min = links[i].MinValue;
            float max = links[i].MaxValue;
            if (max <= min)
            {
                min = 0;
                max = 100;
            }
            double t = (DateTime.UtcNow - started).TotalSeconds;
            double sine = Math.Sin(2 * Math.PI * t / (10 + 2 * i) + i);
            return (float)(min + (max - min) * (0.5 + 0.4 * sine));
        }

        /// <summary>
        /// The id of the DEF's link with this data key (RPM, TPS, ...), or null.
        /// </summary>
        internal ushort? LinkByKey(DataLinkKey key)
        {
            DataLinkModel link = links.FirstOrDefault(l => key.Equals(l.DataKey));
            return link?.Id;
        }

        #endregion

        /// <summary>
        /// One writer at a time, so reports and replies never interleave. A write that times out
        /// (nobody reads the other end) is dropped.
        /// </summary>
        private void Write(byte[] bytes)
        {
            lock (writeLock)
            {
                try
                {
                    port.Write(bytes, 0, bytes.Length);
                    lastWrite = DateTime.UtcNow;
                }
                catch (TimeoutException)
                {
                }
                catch (IOException e)
                {
                    Log("write failed: {0}", e.Message);
                }
            }
        }

        private static void Log(string format, params object[] args)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + string.Format(format, args));
        }
    }
}
