/*
 * Command byte values used with the FirmwareUpdate message class.
 */
namespace FENLAVIK.Comms.Messages.FirmwareUpdate
{
    public enum CommandIds : byte
    {
        StartFirmwareUpdate = 0,
        RegionInfoGet = 1,
        RegionDataGet = 2,
        StatusReport = 3,
    }
}
