/*
 * Enumerates the TriggerLogger class commands with codes 0 to 2: support query, set state and
 * report. TriggerLoggerResponseFactory reads a response's command byte as this type to choose the
 * reply class.
 */
namespace FENLAVIK.Comms.Messages.Enumerations.Commands
{
    public class TriggerLoggerCommand : MessageCommand
    {
        /// <summary>
        /// Typed MessageCommand, so the TriggerLoggerCommand byte conversions below apply to these
        /// fields only after a cast to TriggerLoggerCommand.
        /// </summary>
        public static MessageCommand IsSupported = new IsSupportedTriggerLoggerCommand();
        public static MessageCommand SetState = new SetStateTriggerLoggerCommand();
        public static MessageCommand Report = new ReportTriggerLoggerCommand();
        protected TriggerLoggerCommand(byte value, string name) : base(value, name) { }

        public static implicit operator byte(TriggerLoggerCommand e)
        {
            return e.Value;
        }

        public static implicit operator TriggerLoggerCommand(byte e)
        {
            return FromValue<TriggerLoggerCommand>(e);
        }

        private class IsSupportedTriggerLoggerCommand : TriggerLoggerCommand
        {
            public IsSupportedTriggerLoggerCommand() : base(0, "Is Supported") { }
        }

        private class SetStateTriggerLoggerCommand : TriggerLoggerCommand
        {
            public SetStateTriggerLoggerCommand() : base(1, "Set State") { }
        }

        private class ReportTriggerLoggerCommand : TriggerLoggerCommand
        {
            public ReportTriggerLoggerCommand() : base(2, "Report") { }
        }

    }
}
