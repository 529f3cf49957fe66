/*
 * Connection states for device communications, from UNKNOWN at -1 upward.
 */
namespace FENLAVIK.Comms
{
    public enum DeviceCommsStatus
    {
        UNKNOWN = -1,
        CLOSED = 0,
        OPENED = 1,
        CONNECTED = 2,
        OFFLINE_MODE = 3, 
        WAITING_TO_RECONNECT = 4,
        INITIALIZING = 5,
    }
}
