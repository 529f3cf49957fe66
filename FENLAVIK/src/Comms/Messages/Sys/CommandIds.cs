/*
 * Command byte values used with the Sys message class.
 */
namespace FENLAVIK.Comms.Messages.Sys
{
    public enum CommandIds : byte
    {
        GetECUInfo  = 00,
        GetHash     = 01,
    }
}
