/*
 * Callback that receives a message's raw bytes, its fromECU flag and the port name.
 */
namespace FENLAVIK.Comms.Channels
{
    public delegate void NewMessageCallback(bool fromECU, byte[] data, string comPort);
}
