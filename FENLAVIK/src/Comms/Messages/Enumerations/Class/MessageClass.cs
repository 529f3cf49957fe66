/*
 * Defines the message classes as a set of typed instances: each public static field holds one
 * private nested subclass that fixes a byte code and a display name, numbered 0 to 9 in field
 * order. The implicit conversions let a class be written into a frame as a byte and let a received
 * byte be read back as a MessageClass, so message constructors can pass Drivers and the like
 * wherever a byte is expected.
 */
namespace FENLAVIK.Comms.Messages.Enumerations.Class
{
    public class MessageClass : Enumeration
    {
        public static MessageClass Reporting = new ReportingMessageClass();
        public static MessageClass Tables = new TablesMessageClass();
        public static MessageClass Drivers = new DriversMessageClass();
        public static MessageClass DataLinks = new DataLinksMessageClass();
        public static MessageClass Sys = new SysMessageClass();
        public static MessageClass FirmwareUpdate = new FirmwareUpdateMessageClass();
        public static MessageClass DataLog = new DataLogMessageClass();
        public static MessageClass TriggerLogger = new TriggerLoggerMessageClass();
        public static MessageClass DBW = new DBWMessageClass();
        public static MessageClass Faults = new FaultsMessageClass();

        /// <summary>
        /// Protected, so instances come from subclasses such as the nested ones below; adding a
        /// class means a new nested subclass with its own code plus a static field.
        /// </summary>
        protected MessageClass(byte value, string name) : base(value, name){ }

        public static implicit operator byte(MessageClass e)
        {
            return e.Value;
        }

        /// <summary>
        /// Resolution of an incoming byte is left to Enumeration.FromValue; for example, 2 is the
        /// code the Drivers instance carries.
        /// </summary>
        public static implicit operator MessageClass(byte e)
        {
            return FromValue<MessageClass>(e);
        }

        private class ReportingMessageClass : MessageClass
        {
            public ReportingMessageClass() : base(0, "Reporting") { }
        }
        private class TablesMessageClass : MessageClass
        {
            public TablesMessageClass() : base(1, "Tables") { }
        }
        private class DriversMessageClass : MessageClass
        {
            public DriversMessageClass() : base(2, "Drivers") { }
        }
        private class DataLinksMessageClass : MessageClass
        {
            public DataLinksMessageClass() : base(3, "DataLinks") { }
        }
        private class SysMessageClass : MessageClass
        {
            public SysMessageClass() : base(4, "Sys") { }
        }
        private class FirmwareUpdateMessageClass : MessageClass
        {
            public FirmwareUpdateMessageClass() : base(5, "Firmware Update") { }
        }
        private class DataLogMessageClass : MessageClass
        {
            public DataLogMessageClass() : base(6, "DataLog") { }
        }
        private class TriggerLoggerMessageClass : MessageClass
        {
            public TriggerLoggerMessageClass() : base(7, "TriggerLogger") { }
        }
        private class DBWMessageClass : MessageClass
        {
            public DBWMessageClass() : base(8, "DBW") { }
        }

        private class FaultsMessageClass : MessageClass
        {
            public FaultsMessageClass() : base(9, "Faults") { }
        }

    }
}
