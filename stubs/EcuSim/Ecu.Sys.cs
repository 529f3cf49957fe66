// Stand-in for the engine control unit (ECU): password lock, factory reset and the drive-by-wire throttle.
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
using FENLAVIK.Comms.Messages.Sys;
using FENLAVIK.Models;
using FENLAVIK.Models.Data.DataLink;

namespace EcuSim
{
    partial class Ecu
    {
        /// <summary>
        /// A unit restarts after a factory reset. It stays silent longer than the program's link
        /// timeout (3 to 6 s), so the program reconnects and reads the changed tables afresh.
        /// </summary>
        private const int RESTART_MS = 7000;

        /// <summary>
        /// Throttle model: at duty 0 the spring holds the plate at THROTTLE_REST %; each duty %
        /// moves it THROTTLE_GAIN %, between the closed (0 %) and open (100 %) stops. TPPS1 reads
        /// 0.5 V closed to 4.5 V open, TPPS2 the reverse, in raw counts (65535 = 5 V).
        /// </summary>
        private const float THROTTLE_REST = 8, THROTTLE_GAIN = 2;
        private const float RAW_PER_VOLT = 65535f / 5;

        /// <summary>
        /// The password lock, as the unit keeps it.
        /// </summary>
        private bool pwLocked, pwTemporary;
        private string pwPassword = "", pwContact = "";

        /// <summary>
        /// The feature field of GetECUInfo (GetECUInfoResponse.PW_PROT_FUNC names the password lock).
        /// </summary>
        private string Features()
        {
            return GetECUInfoResponse.PW_PROT_FUNC;
        }

        /// <summary>
        /// Sys requests other than GetECUInfo, GetHash and SetRTC.
        /// </summary>
        private byte[] AnswerSys(Request r)
        {
            byte[] p = r.Payload;
            if (r.Command == (byte)SysCommand.PWLockGetState)
            {
                Log("PWLockGetState: {0}", pwLocked ? "locked" : "unlocked");
                return new PWLockGetStateResponse(Status(MessageStatus.Success).Concat(new[] { Convert.ToByte(pwLocked), Convert.ToByte(pwTemporary) })
                    .Concat(Encoding.UTF8.GetBytes(pwContact)).ToArray()).ToArray();
            }
            if (r.Command == (byte)SysCommand.PWLockSetState && p.Length >= 8 + PWLockSetStateRequest.PW_MAX_LEN + PWLockSetStateRequest.CONTACT_MAX_LEN)
            {
                // Lock, temporary, six zero bytes, password (16) and contact (96), both zero padded.
                string password = Encoding.ASCII.GetString(p, 8, PWLockSetStateRequest.PW_MAX_LEN).TrimEnd('\0');
                MessageStatus status = MessageStatus.Success;
                if (pwLocked && password != pwPassword)
                {
                    // A locked unit changes its lock only for its own password.
                    status = MessageStatus.InvalidParam;
                }
                else
                {
                    pwLocked = p[0] != 0;
                    pwTemporary = p[1] != 0;
                    pwPassword = password;
                    pwContact = Encoding.ASCII.GetString(p, 8 + PWLockSetStateRequest.PW_MAX_LEN, PWLockSetStateRequest.CONTACT_MAX_LEN).TrimEnd('\0');
                }
                Log("PWLockSetState {0}: {1}, now {2}", p[0] != 0 ? "lock" : "unlock", status.Name, pwLocked ? "locked" : "unlocked");
                return new PWLockSetStateResponse(Status(status).Concat(new[] { Convert.ToByte(pwLocked), Convert.ToByte(pwTemporary) }).ToArray()).ToArray();
            }
            if (r.Command == (byte)SysCommand.FactoryReset)
            {
                // The DEF's values, read afresh from the file the unit was loaded from.
                DeviceDataModel def = new DeviceDataModel(null, model.Source);
                foreach (var table in model.AllTables.Values)
                {
                    table.Deserialize(def.GetTableModel(table.Id).Serialize());
                }
                foreach (var driver in model.AllDrivers.Values)
                {
                    driver.Deserialize(def.GetDriverModel(driver.Id).Serialize());
                }
                Log("FactoryReset: tables and drivers back to the DEF's values; restarting");
                Write(new FactoryResetResponse(Status(MessageStatus.Success)).ToArray());
                contacted = false;
                reporting = false;
                Thread.Sleep(RESTART_MS);
                return null;
            }
            Log("Sys {0}: unsupported", r.Command);
            return Reply(r, MessageStatus.UnsupportedRequest);
        }

        private byte[] AnswerDBW(Request r)
        {
            if (r.Command == (byte)DBWCommand.SetDBWDuty && r.Payload.Length >= 5)
            {
                // Module id, then the duty; DBW_PWM reports it and the throttle follows.
                float duty = BitConverter.ToSingle(r.Payload, 1);
                float position = Math.Max(0, Math.Min(100, THROTTLE_REST + THROTTLE_GAIN * duty));
                Hold(DataLinkKey.DBW_PWM, duty);
                Hold(DataLinkKey.TPPS1_VAL, position);
                Hold(DataLinkKey.TPPS2_VAL, position);
                Hold(DataLinkKey.TPPS1_RAW, RAW_PER_VOLT * (0.5f + 4 * position / 100));
                Hold(DataLinkKey.TPPS2_RAW, RAW_PER_VOLT * (4.5f - 4 * position / 100));
                Log("SetDBWDuty {0:0.#} %: throttle at {1:0.#} %", duty, position);
            }
            // SetDBWDuty expects no reply.
            return null;
        }

        /// <summary>
        /// The unit's state holds this value for the DEF's link with the key, if it has one.
        /// </summary>
        private void Hold(DataLinkKey key, float value)
        {
            ushort? id = LinkByKey(key);
            if (id.HasValue)
            {
                stateValues[id.Value] = value;
            }
        }
    }
}
