/*
 * Enumerates the DataLog class commands as typed instances with byte codes 0 to 9, from the
 * support query through configuration, start and stop, log listing and retrieval, to erasing a log
 * and formatting memory. Each public field holds a private nested subclass that fixes its code and
 * display name, and the two implicit operators let a command be written as a byte and let a
 * received command byte be read back through Enumeration.FromValue.
 */
using System;

namespace FENLAVIK.Comms.Messages.Enumerations.Commands
{
    public class DataLogCommand : MessageCommand
    {
        public static DataLogCommand IsSupported = new IsSupportedDataLogCommand();
        public static DataLogCommand GetConfig = new GetConfigDataLogCommand();
        public static DataLogCommand SetConfig = new SetConfigDataLogCommand();
        public static DataLogCommand Start = new StartDataLogCommand();
        public static DataLogCommand Stop = new StopDataLogCommand();
        /// <summary>
        /// GetLogsSummary is backed by the GetLogsDataLogCommand subclass, with code 5 and the
        /// display name "Get Logs".
        /// </summary>
        public static DataLogCommand GetLogsSummary = new GetLogsDataLogCommand();        
        public static DataLogCommand GetLogDetail = new GetLogDetailDataLogCommand();
        public static DataLogCommand GetLogRegion = new GetLogRegionDataLogCommand();
        public static DataLogCommand EraseLog = new EraseLogDataLogCommand();
        public static DataLogCommand FormatMemory = new FormatMemoryDataLogCommand();

        /// <summary>
        /// Protected, so commands come from subclasses; adding one means a nested subclass with its
        /// own code plus a static field, and the codes here run 0 to 9 without gaps.
        /// </summary>
        protected DataLogCommand(byte value, string name) : base(value, name) { }

        public static implicit operator byte(DataLogCommand e)
        {
            return e.Value;
        }

        /// <summary>
        /// A received 3 corresponds to the Start instance; the lookup itself is done by
        /// Enumeration.FromValue.
        /// </summary>
        public static implicit operator DataLogCommand(byte e)
        {
            return FromValue<DataLogCommand>(e);
        }

        private class IsSupportedDataLogCommand : DataLogCommand
        {
            public IsSupportedDataLogCommand() : base(0, "Is Supported") { }
        }

        private class GetConfigDataLogCommand : DataLogCommand
        {
            public GetConfigDataLogCommand() : base(1, "Get Config") { }
        }

        private class SetConfigDataLogCommand : DataLogCommand
        {
            public SetConfigDataLogCommand() : base(2, "Set Config") { }
        }

        private class StartDataLogCommand : DataLogCommand
        {
            public StartDataLogCommand() : base(3, "Start") { }
        }

        private class StopDataLogCommand : DataLogCommand
        {
            public StopDataLogCommand() : base(4, "Stop") { }
        }

        private class GetLogsDataLogCommand : DataLogCommand
        {
            public GetLogsDataLogCommand() : base(5, "Get Logs") { }
        }

        private class GetLogDetailDataLogCommand : DataLogCommand
        {
            public GetLogDetailDataLogCommand() : base(6, "Get Log Detail") { }
        }

        private class GetLogRegionDataLogCommand : DataLogCommand
        {
            public GetLogRegionDataLogCommand() : base(7, "Get Log Region") { }
        }

        private class EraseLogDataLogCommand : DataLogCommand
        {
            public EraseLogDataLogCommand() : base(8, "Erase Log") { }
        }

        private class FormatMemoryDataLogCommand : DataLogCommand
        {
            public FormatMemoryDataLogCommand() : base(9, "Format Memory") { }
        }
    }
}
