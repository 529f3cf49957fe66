/*
 * Class byte passed to each MessageFrame. The shown Datalog frames pair Datalog with
 * Datalog.CommandIds.
 */
namespace FENLAVIK.Comms.Messages
{
    public enum MessageClass : byte
    {
        Reporting       = 0x00,
        Tables          = 0x01,
        Drivers         = 0x02,
        DataLinks       = 0x03,
        Sys             = 0x04,
        FirmwareUpdate  = 0x05,
        Datalog         = 0x06,
        TriggerLogger	= 0x07,
    }
}
