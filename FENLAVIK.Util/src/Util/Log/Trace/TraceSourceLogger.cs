/*
 * Implements ILogger on top of a System.Diagnostics.TraceSource named after the logger. Each of
 * the five levels has four overloads, all with event id 0: a message or a format with arguments
 * goes out as a trace event, while one object or an object array goes through TraceData. Error,
 * Warning, Info and Verbose calls are dropped unless LogLevel compares at least equal to the
 * call's level, and Critical calls are never dropped here. Whatever passes is then filtered again
 * by the TraceSource's own switch and listeners.
 */
using System;
using System.Diagnostics;

namespace FENLAVIK.Util.Log.Trace
{
    internal class TraceSourceLogger: ILogger
    {
        private TraceSource TraceSource { get; set; }
        
        /// <summary>
        /// Read on every call, so a change, such as LogRepository pushing a new level to all its
        /// loggers, applies from the next message on.
        /// </summary>
        public virtual LogLevel LogLevel { get; set; }
        
        internal TraceSourceLogger(string sourceName, LogLevel level)
        {
            this.LogLevel = level;
            // A TraceSource takes its switch and listeners from the application configuration
            // under this name. Without such an entry its switch level is Off and nothing is
            // written, whatever LogLevel says.
            TraceSource = new TraceSource(sourceName);
        }
        
        public virtual void LogCritical(string message)
        {
            TraceSource.TraceEvent(TraceEventType.Critical, 0, message);
        }

        public virtual void LogCritical(string format, params Object[] args)
        {
            TraceSource.TraceEvent(TraceEventType.Critical, 0, format, args);
        }

        /// <summary>
        /// A string argument binds to the string overload above, so this one receives other
        /// objects, which listeners write using their ToString.
        /// </summary>
        public virtual void LogCritical(object data)
        {
            TraceSource.TraceData(TraceEventType.Critical, 0, data);
        }

        public virtual void LogCritical(params object[] data)
        {
            // Each array element becomes a separate data item, and listeners write them together
            // as one record.
            TraceSource.TraceData(TraceEventType.Critical, 0, data);
        }

        public virtual void LogError(string message)
        {
            // The gate is an enum comparison, so which calls pass depends on the numeric order of
            // the LogLevel values, not on their names.
            if (LogLevel >= LogLevel.Error)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, message);
            }
        }

        public virtual void LogError(string format, params Object[] args)
        {
            if (LogLevel >= LogLevel.Error)
            {
                // The arguments are applied to the format only inside TraceEvent, so a call
                // dropped by the gate does no formatting.
                TraceSource.TraceEvent(TraceEventType.Error, 0, format, args);
            }
        }

        public virtual void LogError(object data)
        {
            if (LogLevel >= LogLevel.Error)
            {
                TraceSource.TraceData(TraceEventType.Error, 0, data);
            }
        }

        public virtual void LogError(params object[] data)
        {
            if (LogLevel >= LogLevel.Error)
            {
                TraceSource.TraceData(TraceEventType.Error, 0, data);
            }
        }

        public virtual void LogWarning(string message)
        {
            if (LogLevel >= LogLevel.Warning)
            {
                TraceSource.TraceEvent(TraceEventType.Warning, 0, message);
            }
        }

        public virtual void LogWarning(string format, params Object[] args)
        {
            if (LogLevel >= LogLevel.Warning)
            {
                TraceSource.TraceEvent(TraceEventType.Warning, 0, format, args);
            }
        }

        public virtual void LogWarning(object data)
        {
            if (LogLevel >= LogLevel.Warning)
            {
                TraceSource.TraceData(TraceEventType.Warning, 0, data);
            }
        }

        public virtual void LogWarning(params object[] data)
        {
            if (LogLevel >= LogLevel.Warning)
            {
                TraceSource.TraceData(TraceEventType.Warning, 0, data);
            }
        }

        public virtual void LogInfo(string message)
        {
            if (LogLevel >= LogLevel.Info)
            {
                // TraceInformation writes an Information event with id 0, matching the TraceData
                // overloads below.
                TraceSource.TraceInformation(message);
            }
        }
        
        public virtual void LogInfo(string format, params Object[] args)
        {
            if (LogLevel >= LogLevel.Info)
            {
                TraceSource.TraceInformation(format, args);
            }
        }

        public virtual void LogInfo(object data)
        {
            if (LogLevel >= LogLevel.Info)
            {
                TraceSource.TraceData(TraceEventType.Information, 0, data);
            }
        }

        public virtual void LogInfo(params object[] data)
        {
            if (LogLevel >= LogLevel.Info)
            {
                TraceSource.TraceData(TraceEventType.Information, 0, data);
            }
        }

        public virtual void LogVerbose(string message)
        {
            if (LogLevel >= LogLevel.Verbose)
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, message);
            }
        }

        public virtual void LogVerbose(string format, params Object[] args)
        {
            if (LogLevel >= LogLevel.Verbose)
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, format, args);
            }
        }

        public virtual void LogVerbose(object data)
        {
            if (LogLevel >= LogLevel.Verbose)
            {
                TraceSource.TraceData(TraceEventType.Verbose, 0, data);
            }
        }

        public virtual void LogVerbose(params object[] data)
        {
            if (LogLevel >= LogLevel.Verbose)
            {
                TraceSource.TraceData(TraceEventType.Verbose, 0, data);
            }
        }
    }
}
