/*
 * Enumerates the Drivers class commands with codes 0 to 3: write a driver, read a driver, store in
 * NVM and read the reserved CAN identifiers. The request and response types in the Drivers folder
 * pass these instances to their bases, and the implicit operators turn them into frame bytes and
 * back.
 */
namespace FENLAVIK.Comms.Messages.Enumerations.Commands
{
    public class DriversCommand : MessageCommand
    {
        public static DriversCommand SetDriver = new SetDriverDriversCommand();
        public static DriversCommand GetDriver = new GetDriverDriversCommand();
        public static DriversCommand StoreInNVM = new StoreInNvmDriversCommand();
        public static DriversCommand GetCanReservedIds = new GetCanReservedIdsDriversCommand();

        protected DriversCommand(byte value, string name) : base(value, name) { }

        public static implicit operator byte(DriversCommand e)
        {
            return e.Value;
        }
        /// <summary>
        /// A received byte is resolved by Enumeration.FromValue; code 1, for instance, is the one
        /// GetDriver carries.
        /// </summary>
        public static implicit operator DriversCommand(byte e)
        {
            return FromValue<DriversCommand>(e);
        }
        private class SetDriverDriversCommand : DriversCommand
        {
            public SetDriverDriversCommand() : base(0, "Set Driver") { }
        }
        private class GetDriverDriversCommand : DriversCommand
        {
            public GetDriverDriversCommand() : base(1, "Get Driver") { }
        }
        private class StoreInNvmDriversCommand : DriversCommand
        {
            public StoreInNvmDriversCommand() : base(2, "Store In NVM") { }
        }

        private class GetCanReservedIdsDriversCommand : DriversCommand
        {
            public GetCanReservedIdsDriversCommand() : base(3, "Get CAN Reserved IDs") { }
        }
    }
}
