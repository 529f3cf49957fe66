using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Reporting;

namespace FENLAVIK.Comms.Messages.Factory.Class {
    class ReportingRequestFactory : AbstractMessageFactory {
        public ReportingRequestFactory() {
        }

        /// <summary>
        /// Returns null for every command byte, so no Reporting request frame is ever built from
        /// incoming bytes.
        /// </summary>
        public override MessageFrame createMessage(byte[] bytes, int index) {
            ReportingCommand myCommand = (ReportingCommand)bytes[index];

            if (ReportingCommand.SetState == myCommand ||
                ReportingCommand.SendAck == myCommand ||
                ReportingCommand.SendReport == myCommand) {
                // Request messages
            }

            // no messages, no hay nada en Upstream (App), por lo tanto sera incWorker -> Down Stream
            return null;
        }
    }
}
