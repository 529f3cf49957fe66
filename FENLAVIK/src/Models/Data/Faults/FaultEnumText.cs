/*
 * Turns the fault enums into display text through extension methods, and tells which fault states
 * count as active. Every switch except the one for FaultKind falls back to a label plus the
 * numeric value, such as "Severity 7". Values the program does not define therefore still display
 * instead of throwing.
 */
namespace FENLAVIK.Models.Data.Faults
{
    public static class FaultEnumText
    {
        /// <summary>
        /// Any value other than Event, including an undefined one, reads as Fault.
        /// </summary>
        public static string Text(this FaultKind kind)
        {
            switch (kind)
            {
                case FaultKind.Event: return "Event";
                default: return "Fault";
            }
        }

        public static string Text(this FaultSeverity severity)
        {
            switch (severity)
            {
                case FaultSeverity.Info: return "Info";
                case FaultSeverity.Warning: return "Warning";
                case FaultSeverity.Fault: return "Fault";
                case FaultSeverity.Critical: return "Critical";
                default: return "Severity " + (byte)severity;
            }
        }

        public static string Text(this FaultState state)
        {
            switch (state)
            {
                case FaultState.Idle: return "Idle";
                case FaultState.Pending: return "Pending";
                case FaultState.Active: return "Active";
                // Cooldown is still shown as active, which matches IsActive below.
                case FaultState.Cooldown: return "Active (cooldown)";
                case FaultState.Stored: return "Stored";
                default: return "State " + (byte)state;
            }
        }

        /// <summary>
        /// Cooldown counts as active alongside Active, while Idle, Pending and Stored do not.
        /// </summary>
        public static bool IsActive(this FaultState state)
        {
            return state == FaultState.Active || state == FaultState.Cooldown;
        }

        public static string Text(this FaultRecordType type)
        {
            switch (type)
            {
                case FaultRecordType.Occurrence: return "Occurrence";
                case FaultRecordType.Checkpoint: return "Checkpoint";
                case FaultRecordType.Clear: return "Cleared";
                // Config records mark a change of logging mode. FaultLogRecord reads the old and
                // new modes from the record body.
                case FaultRecordType.Config: return "Logging mode changed";
                default: return "Record type " + (byte)type;
            }
        }

        public static string Text(this FaultLogMode mode)
        {
            switch (mode)
            {
                case FaultLogMode.Off: return "Off";
                case FaultLogMode.FaultsOnly: return "Faults only";
                case FaultLogMode.FaultsAndEvents: return "Faults and events";
                default: return "Mode " + (byte)mode;
            }
        }

        public static string Text(this FaultLogStatus status)
        {
            switch (status)
            {
                case FaultLogStatus.Ok: return "OK";
                case FaultLogStatus.PendingErase: return "Pending erase";
                case FaultLogStatus.FlashError: return "Flash error";
                case FaultLogStatus.NotInitialised: return "Not initialised";
                default: return "Status " + (byte)status;
            }
        }
    }
}
