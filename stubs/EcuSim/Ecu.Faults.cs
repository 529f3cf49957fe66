// Stand-in for the engine control unit (ECU): its fault log.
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
        private byte[] AnswerFaults(Request r)
        {
            Log("Faults {0}: unsupported", r.Command);
            return Reply(r, MessageStatus.UnsupportedRequest);
        }

        /// <summary>
        /// Every report period (100 ms) once the program has made contact.
        /// </summary>
        private void TickFaults()
        {
        }
    }
}
