/*
 * Logger backed by a TraceSource named at construction. Each level has four overloads: plain
 * message, format with arguments, one data object and a data array. Each overload compares
 * LogLevel with that level and then forwards to TraceEvent, TraceInformation or TraceData. The
 * comparison is numeric on the enum, so a message passes when the configured level is at or beyond
 * its own in enum order. The TraceSource's own switch and listeners can still filter what is
 * written.
 */
using System.Diagnostics;

namespace FENLAVIK.Log.Trace {
	class TraceSourceLogger : ILogger {
		private TraceSource TraceSource { get; set; }

		public virtual LogLevel LogLevel { get; set; }

		internal TraceSourceLogger(string sourceName, LogLevel level) {
			LogLevel = level;
			// A TraceSource reads its switch and listeners from the application configuration for
			// this source name.
			TraceSource = new TraceSource(sourceName);
		}

		//Critical is always logged regardless of LogLevel.
		public virtual void LogCritical(string message) {
			TraceSource.TraceEvent(TraceEventType.Critical, 0, message);
		}

		public virtual void LogCritical(string format, params object[] args) {
			// The format and arguments go to TraceEvent, which formats them only when a listener
			// writes the event.
			TraceSource.TraceEvent(TraceEventType.Critical, 0, format, args);
		}

		public virtual void LogCritical(object data) {
			TraceSource.TraceData(TraceEventType.Critical, 0, data);
		}

		/// <summary>
		/// A single string argument binds to the string overload instead of this one, so it is
		/// logged as a message.
		/// </summary>
		public virtual void LogCritical(params object[] data) {
			TraceSource.TraceData(TraceEventType.Critical, 0, data);
		}

		public virtual void LogError(string message) {
			// Passes when the configured level is Error or any level past it.
			if (LogLevel >= LogLevel.Error) {
				TraceSource.TraceEvent(TraceEventType.Error, 0, message);
			}
		}

		public virtual void LogError(string format, params object[] args) {
			if (LogLevel >= LogLevel.Error) {
				TraceSource.TraceEvent(TraceEventType.Error, 0, format, args);
			}
		}

		public virtual void LogError(object data) {
			if (LogLevel >= LogLevel.Error) {
				TraceSource.TraceData(TraceEventType.Error, 0, data);
			}
		}

		public virtual void LogError(params object[] data) {
			if (LogLevel >= LogLevel.Error) {
				TraceSource.TraceData(TraceEventType.Error, 0, data);
			}
		}

		public virtual void LogWarning(string message) {
			// Passes when the configured level is Warning or any level past it.
			if (LogLevel >= LogLevel.Warning) {
				TraceSource.TraceEvent(TraceEventType.Warning, 0, message);
			}
		}

		public virtual void LogWarning(string format, params object[] args) {
			if (LogLevel >= LogLevel.Warning) {
				TraceSource.TraceEvent(TraceEventType.Warning, 0, format, args);
			}
		}

		public virtual void LogWarning(object data) {
			if (LogLevel >= LogLevel.Warning) {
				TraceSource.TraceData(TraceEventType.Warning, 0, data);
			}
		}

		public virtual void LogWarning(params object[] data) {
			if (LogLevel >= LogLevel.Warning) {
				TraceSource.TraceData(TraceEventType.Warning, 0, data);
			}
		}

		public virtual void LogInfo(string message) {
			if (LogLevel >= LogLevel.Info) {
				// TraceInformation raises an Information event with id 0, like the data overloads
				// below.
				TraceSource.TraceInformation(message);
			}
		}

		public virtual void LogInfo(string format, params object[] args) {
			if (LogLevel >= LogLevel.Info) {
				TraceSource.TraceInformation(format, args);
			}
		}

		public virtual void LogInfo(object data) {
			if (LogLevel >= LogLevel.Info) {
				TraceSource.TraceData(TraceEventType.Information, 0, data);
			}
		}

		public virtual void LogInfo(params object[] data) {
			if (LogLevel >= LogLevel.Info) {
				TraceSource.TraceData(TraceEventType.Information, 0, data);
			}
		}

		public virtual void LogVerbose(string message) {
			// Logged only when the configured level is at Verbose or past it.
			if (LogLevel >= LogLevel.Verbose) {
				TraceSource.TraceEvent(TraceEventType.Verbose, 0, message);
			}
		}

		public virtual void LogVerbose(string format, params object[] args) {
			if (LogLevel >= LogLevel.Verbose) {
				TraceSource.TraceEvent(TraceEventType.Verbose, 0, format, args);
			}
		}

		public virtual void LogVerbose(object data) {
			if (LogLevel >= LogLevel.Verbose) {
				TraceSource.TraceData(TraceEventType.Verbose, 0, data);
			}
		}

		public virtual void LogVerbose(params object[] data) {
			if (LogLevel >= LogLevel.Verbose) {
				TraceSource.TraceData(TraceEventType.Verbose, 0, data);
			}
		}
	}
}
