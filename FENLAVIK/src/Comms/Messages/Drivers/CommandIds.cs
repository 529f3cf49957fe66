/*
 * Command byte values used with the Drivers message class.
 */
namespace FENLAVIK.Comms.Messages.Drivers
{
    public enum CommandIds : byte
    {
        SetDriver       = 00,
        GetDriver       = 01,
        StoreInNVM      = 02,
    }
}
