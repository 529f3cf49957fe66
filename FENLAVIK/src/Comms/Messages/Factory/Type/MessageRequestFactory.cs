/*
 * Lists the message classes that can be decoded as requests: reporting and firmware update. Any
 * other class byte under a request type is logged as having no factory and gives null.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;

using FENLAVIK.Comms.Messages.Factory.Class;

namespace FENLAVIK.Comms.Messages.Factory.Type {
    public class MessageRequestFactory : AbstractMessageFactory {
        public MessageRequestFactory() {
            MessageFactories.Add((byte)MessageClass.Reporting, new ReportingRequestFactory());
            MessageFactories.Add((byte)MessageClass.FirmwareUpdate, new FirmwareUpdateRequestFactory());
        }
    }
}
