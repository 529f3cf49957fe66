/*
 * Severities as distinct bit values from 1 to 16, with Critical lowest.
 */
namespace FENLAVIK.Log
{
    public enum LogLevel
    {
        Critical = 1,
        Error = 2,
        Warning = 4,
        Info = 8,
        Verbose = 16
    }
}
