/*
 * Logging contract with five severity methods, each in four forms: plain message, format string
 * with arguments, a single object, or an object array. LogLevel holds the configured level; how it
 * filters calls is left to implementations.
 */
namespace FENLAVIK.Log
{
    public interface ILogger
    {
        LogLevel LogLevel { get; set; }

        void LogCritical(string message);
        void LogCritical(string format, params object[] args);
        void LogCritical(object data);
        void LogCritical(params object[] data);

        void LogError(string message);
        void LogError(string format, params object[] args);
        void LogError(object data);
        void LogError(params object[] data);

        void LogWarning(string message);
        void LogWarning(string format, params object[] args);
        void LogWarning(object data);
        void LogWarning(params object[] data);

        void LogInfo(string message);
        void LogInfo(string format, params object[] args);
        void LogInfo(object data);
        void LogInfo(params object[] data);

        void LogVerbose(string message);
        void LogVerbose(string format, params object[] args);
        void LogVerbose(object data);
        void LogVerbose(params object[] data);
    }
}
