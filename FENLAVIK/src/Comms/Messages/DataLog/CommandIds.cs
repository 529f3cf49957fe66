/*
 * Command byte values for Datalog-class frames. Each Datalog request and response passes one of
 * these to the MessageFrame base.
 */
namespace FENLAVIK.Comms.Messages.Datalog
{
    public enum CommandIds : byte
    {
        IsSupported     = 00,
        GetConfig       = 01,
        SetConfig       = 02,
        Start           = 03,
        Stop            = 04,
        GetLogsSummary  = 05,
        GetLogDetail    = 06,
        GetLogRegion    = 07,
        EraseLog        = 8,
        FormatMemory    = 9,
    }
}
