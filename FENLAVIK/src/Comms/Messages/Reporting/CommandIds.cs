/*
 * Command byte values used with the Reporting message class.
 */
namespace FENLAVIK.Comms.Messages.Reporting
{
    public enum CommandIds : byte
    {
        SendReport  = 00,
        SendAck     = 01,
		SetState    = 02,
    }
}
