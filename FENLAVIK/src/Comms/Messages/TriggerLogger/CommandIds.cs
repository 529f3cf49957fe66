/*
 * Command byte values used with the TriggerLogger message class.
 */
namespace FENLAVIK.Comms.Messages.TriggerLogger
{
    public enum CommandIds : byte
    {
        IsSupported		= 0x00,
        SetState		= 0x01,
        Report			= 0x02,
    }
}
