// Stand-in for the engine control unit (ECU): password lock, factory reset and the drive-by-wire throttle.
using System;
using System.Collections.Generic;
using System.Linq;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.Enumerations.Type;

namespace EcuSim
{
    partial class Ecu
    {
        /// <summary>
        /// The feature field of GetECUInfo (GetECUInfoResponse.PW_PROT_FUNC names the password lock).
        /// </summary>
        private string Features()
        {
            return "";
        }

        /// <summary>
        /// Sys requests other than GetECUInfo, GetHash and SetRTC.
        /// </summary>
        private byte[] AnswerSys(Request r)
        {
            Log("Sys {0}: unsupported", r.Command);
            return Reply(r, MessageStatus.UnsupportedRequest);
        }

        private byte[] AnswerDBW(Request r)
        {
            // SetDBWDuty expects no reply.
            return null;
        }
    }
}
