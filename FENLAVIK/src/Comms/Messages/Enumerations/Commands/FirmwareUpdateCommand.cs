/*
 * Enumerates the FirmwareUpdate class commands with codes 0 to 4: start the update, fetch region
 * info, fetch region data, report status and enter BL mode. Each is a private nested subclass with
 * a fixed code and display name, and the implicit operators move between instances and frame
 * bytes.
 */
namespace FENLAVIK.Comms.Messages.Enumerations.Commands
{
    public class FirmwareUpdateCommand : MessageCommand
    {
        public static FirmwareUpdateCommand StartFirmwareUpdate = new StartFirmwareUpdateFirmwareUpdateCommand();
        public static FirmwareUpdateCommand RegionInfoGet = new RegionInfoGetFirmwareUpdateCommand();
        /// <summary>
        /// Its display name is "Data Get", shorter than the field name, so any text built from the
        /// name shows that for code 2.
        /// </summary>
        public static FirmwareUpdateCommand RegionDataGet = new RegionDataGetFirmwareUpdateCommand();
        public static FirmwareUpdateCommand StatusReport = new StatusReportFirmwareUpdateCommand();
        public static FirmwareUpdateCommand EnterBLMode = new EnterBLModeCommand();

        protected FirmwareUpdateCommand(byte value, string name) : base(value, name) { }

        public static implicit operator byte(FirmwareUpdateCommand e)
        {
            return e.Value;
        }
        /// <summary>
        /// A received command byte goes to Enumeration.FromValue; 4 corresponds to EnterBLMode.
        /// </summary>
        public static implicit operator FirmwareUpdateCommand(byte e)
        {
            return FromValue<FirmwareUpdateCommand>(e);
        }
        private class StartFirmwareUpdateFirmwareUpdateCommand : FirmwareUpdateCommand
        {
            public StartFirmwareUpdateFirmwareUpdateCommand() : base(0, "Start Firmware Update") { }
        }
        private class RegionInfoGetFirmwareUpdateCommand : FirmwareUpdateCommand
        {
            public RegionInfoGetFirmwareUpdateCommand() : base(1, "Region Info Get") { }
        }
        private class RegionDataGetFirmwareUpdateCommand : FirmwareUpdateCommand
        {
            public RegionDataGetFirmwareUpdateCommand() : base(2, "Data Get") { }
        }
        private class StatusReportFirmwareUpdateCommand : FirmwareUpdateCommand
        {
            public StatusReportFirmwareUpdateCommand() : base(3, "Status Report") { }
        }
        private class EnterBLModeCommand : FirmwareUpdateCommand
        {
            public EnterBLModeCommand() : base(4, "Enter BL Mode") { }
        }
    }
}
