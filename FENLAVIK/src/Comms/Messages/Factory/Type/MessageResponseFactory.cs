/*
 * Lists the message classes that can be decoded as responses, each mapped from its class byte to a
 * command factory. Dictionary.Add throws on a repeated key, so two classes with the same byte
 * value would make this constructor fail.
 */
using FENLAVIK.Comms.Messages.Enumerations.Class;
using FENLAVIK.Comms.Messages.Factory.Class;

namespace FENLAVIK.Comms.Messages.Factory.Type {
    public class MessageResponseFactory : AbstractMessageFactory {
        public MessageResponseFactory() {

            // Only this one reporting instance is created, so its version and id map last as long
            // as this response factory does.
            MessageFactories.Add((byte)MessageClass.Reporting, new ReportingResponseFactory());
            MessageFactories.Add((byte)MessageClass.Tables, new TablesResponseFactory());
            MessageFactories.Add((byte)MessageClass.Drivers, new DriversResponseFactory());
            MessageFactories.Add((byte)MessageClass.DataLinks, new DataLinksResponseFactory());
            MessageFactories.Add((byte)MessageClass.Sys, new SysResponseFactory());
            MessageFactories.Add((byte)MessageClass.FirmwareUpdate, new FirmwareUpdateResponseFactory());
            MessageFactories.Add((byte)MessageClass.DataLog, new DatalogResponseFactory());
            MessageFactories.Add((byte)MessageClass.TriggerLogger, new TriggerLoggerResponseFactory());
            MessageFactories.Add((byte)MessageClass.Faults, new FaultsResponseFactory());
        }
    }
}
