/*
 * Direction byte of a frame: REQ is 0x00 and RSP is 0x0F.
 */
namespace FENLAVIK.Comms.Messages
{
    public enum MessageType : byte
    {
        REQ = 0x00,
        RSP = 0x0F,
    }
}
