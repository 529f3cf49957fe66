/*
 * Lists the DBW class commands, here only SetDBWDuty with code 0, with implicit byte conversions
 * in both directions.
 */
namespace FENLAVIK.Comms.Messages.Enumerations.Commands
{
    public class DBWCommand : MessageCommand
    {
        /// <summary>
        /// Typed as MessageCommand, so the DBWCommand conversion operators below apply only after a
        /// cast to DBWCommand.
        /// </summary>
        public static MessageCommand SetDBWDuty = new SetDBWDutyDBWCommand();

        protected DBWCommand(byte value, string name) : base(value, name) { }

        public static implicit operator byte(DBWCommand e)
        {
            return e.Value;
        }

        public static implicit operator DBWCommand(byte e)
        {
            return FromValue<DBWCommand>(e);
        }

        private class SetDBWDutyDBWCommand : DBWCommand
        {
            public SetDBWDutyDBWCommand() : base(0, "Set DBW Duty") { }
        }
    }
}
