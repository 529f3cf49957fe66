/*
 * Status byte that each shown response reads from payload offset 0. The value 0xFF is named
 * Unknown.
 */
namespace FENLAVIK.Comms.Messages
{
    public enum RspStatus : byte
    {
        Success = 0x00,
        Failure = 0x01,
        InvalidParam = 0x02,
        UnsupportedRequest = 0x03,
        InsufficientMemory = 0x04,

        FailedCRC = 0x05,
        FailedFlashWrite = 0x06,

        Unknown = 0xFF
    }
}
