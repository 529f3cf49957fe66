/*
 * Defines the Tables class commands as an abstract enumeration with codes 0 to 7: write, read,
 * enable and disable a table, write and read data at offsets, store in NVM and configure table
 * reporting. Each public field holds a private nested subclass fixing its code and display name,
 * and the implicit operators convert between instances and command bytes.
 */
namespace FENLAVIK.Comms.Messages.Enumerations.Commands
{
    public abstract class TablesCommand : MessageCommand
    {
        public static TablesCommand SetTable = new SetTableTablesCommand();
        public static TablesCommand GetTable = new GetTableTablesCommand();
        public static TablesCommand EnableTable = new EnableTableTablesCommand();
        public static TablesCommand DisableTable = new DisableTableTablesCommand();
        public static TablesCommand SetDataAtOffsets = new SetDataAtOffsetsTablesCommand();
        public static TablesCommand GetDataAtOffset = new GetDataAtOffsetsTablesCommand();
        /// <summary>
        /// Carries code 6, while DriversCommand.StoreInNVM carries code 2; the two share a display
        /// name but are separate instances in separate enumerations, so the message class decides
        /// which one a command byte means.
        /// </summary>
        public static TablesCommand StoreInNVM = new StoreInNvmTablesCommand();
        public static TablesCommand SetTableReporting = new SetTableReportingTablesCommand();

        protected TablesCommand(byte value, string name) : base(value, name) { }

        public static implicit operator byte(TablesCommand e)
        {
            return e.Value;
        }
        /// <summary>
        /// A received byte is resolved by Enumeration.FromValue; 7 corresponds to
        /// SetTableReporting.
        /// </summary>
        public static implicit operator TablesCommand(byte e)
        {
            return FromValue<TablesCommand>(e);
        }
        private class SetTableTablesCommand : TablesCommand
        {
            public SetTableTablesCommand() : base(0, "Set Table") { }
        }
        private class GetTableTablesCommand : TablesCommand
        {
            public GetTableTablesCommand() : base(1, "Get Table") { }
        }
        private class EnableTableTablesCommand : TablesCommand
        {
            public EnableTableTablesCommand() : base(2, "Enable Table") { }
        }
        private class DisableTableTablesCommand : TablesCommand
        {
            public DisableTableTablesCommand() : base(3, "Disable Table") { }
        }
        private class SetDataAtOffsetsTablesCommand : TablesCommand
        {
            public SetDataAtOffsetsTablesCommand() : base(4, "Set Data At Offsets") { }
        }
        private class GetDataAtOffsetsTablesCommand : TablesCommand
        {
            public GetDataAtOffsetsTablesCommand() : base(5, "Get Data At Offeset") { }
        }
        private class StoreInNvmTablesCommand : TablesCommand
        {
            public StoreInNvmTablesCommand() : base(6, "Store In NVM") { }
        }
        private class SetTableReportingTablesCommand : TablesCommand
        {
            public SetTableReportingTablesCommand() : base(7, "Set Table Reporting") { }
        }
    }
}
