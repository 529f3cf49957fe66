/*
 * Defines the Reporting class commands with codes 0 to 3: send report, send acknowledgement, set
 * state and set special configuration. The class is abstract with a protected constructor, so its
 * values come from subclasses such as the four private nested ones, each fixing a code and display
 * name.
 */
namespace FENLAVIK.Comms.Messages.Enumerations.Commands
{
    /// <summary>
    /// Represents the commands available for a message of class 
    /// MessageClass.Reporting.
    /// </summary>
    public abstract class ReportingCommand : MessageCommand
    {
        /// <summary>
        /// Code 0 is what the command byte holds when a Reporting class frame carries SendReport.
        /// </summary>
        public static ReportingCommand SendReport = new SendReportReportingCommand();
        public static ReportingCommand SendAck = new SendAckReportingCommand();
        public static ReportingCommand SetState = new SetStateReportingCommand();
        public static ReportingCommand SetSpecialCfg = new SetSpecialCfgReportingCommand();

        protected ReportingCommand(byte value, string name) : base(value, name)
        {
        }

        public static implicit operator byte(ReportingCommand e)
        {
            return e.Value;
        }

        /// <summary>
        /// Converts a received command byte through Enumeration.FromValue; 1 corresponds to SendAck
        /// and 3 to SetSpecialCfg.
        /// </summary>
        public static implicit operator ReportingCommand(byte e)
        {
            return FromValue<ReportingCommand>(e);
        }

        private class SendReportReportingCommand : ReportingCommand
        {
            public SendReportReportingCommand() : base(0, "Send Report") { }
        }
        private class SendAckReportingCommand : ReportingCommand
        {
            public SendAckReportingCommand() : base(1, "Send Ack") { }
        }
        private class SetStateReportingCommand : ReportingCommand
        {
            public SetStateReportingCommand() : base(2, "Set State") { }
        }
        private class SetSpecialCfgReportingCommand : ReportingCommand
        {
            public SetSpecialCfgReportingCommand() : base(3, "Set Special Cfg.") { }
        }
    }
}
