// Stand-in for the engine control unit (ECU): its side of a firmware update.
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
        private byte[] AnswerFirmwareUpdate(Request r)
        {
            Log("FirmwareUpdate {0}: unsupported", r.Command);
            return Reply(r, MessageStatus.UnsupportedRequest);
        }
    }
}
