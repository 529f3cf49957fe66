/*
 * Enumerates the Faults class commands with codes 0 to 5: info, frame layout, summary, one
 * occurrence, clear and erase log. Each value is a private nested subclass with a fixed code and
 * display name, created through the protected constructor.
 */
namespace FENLAVIK.Comms.Messages.Enumerations.Commands
{
    public class FaultsCommand : MessageCommand
    {
        public static FaultsCommand GetInfo = new GetInfoFaultsCommand();
        public static FaultsCommand GetFrameLayout = new GetFrameLayoutFaultsCommand();
        public static FaultsCommand GetSummary = new GetSummaryFaultsCommand();
        public static FaultsCommand GetOccurrence = new GetOccurrenceFaultsCommand();
        public static FaultsCommand Clear = new ClearFaultsCommand();
        /// <summary>
        /// A separate instance from DataLogCommand.EraseLog despite the shared display name "Erase
        /// Log"; this one carries code 5, the DataLog one code 8.
        /// </summary>
        public static FaultsCommand EraseLog = new EraseLogFaultsCommand();

        protected FaultsCommand(byte value, string name) : base(value, name) { }
           
        public static implicit operator byte(FaultsCommand e)
        {
            return e.Value;
        }
        /// <summary>
        /// Qualifies Enumeration explicitly but uses the same inherited FromValue as the sibling
        /// classes; a 4 corresponds to Clear.
        /// </summary>
        public static implicit operator FaultsCommand(byte e)
        {
            return Enumeration.FromValue<FaultsCommand>(e);
        }

        private class GetInfoFaultsCommand : FaultsCommand
        {
            public GetInfoFaultsCommand() : base(0, "Get Info") { }
        }
        private class GetFrameLayoutFaultsCommand : FaultsCommand
        {
            public GetFrameLayoutFaultsCommand() : base(1, "Get Frame Layout") { }
        }
        private class GetSummaryFaultsCommand : FaultsCommand
        {
            public GetSummaryFaultsCommand() : base(2, "Get Summary") { }
        }
        private class GetOccurrenceFaultsCommand : FaultsCommand
        {
            public GetOccurrenceFaultsCommand() : base(3, "Get Occurrence") { }
        }
        private class ClearFaultsCommand : FaultsCommand
        {
            public ClearFaultsCommand() : base(4, "Clear") { }
        }
        private class EraseLogFaultsCommand : FaultsCommand
        {
            public EraseLogFaultsCommand() : base(5, "Erase Log") { }
        }
    }
}
