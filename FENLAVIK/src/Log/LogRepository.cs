/*
 * Single shared repository, created under a lock with a second null check, that hands out named
 * loggers on demand. All loggers share one level: setting it updates every existing logger, and
 * new ones start with the current value.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace FENLAVIK.Log {
    public class LogRepository {
        private static object syncRoot = new Object();
        /// <summary>
        /// Volatile, so a thread that sees a non-null reference outside the lock sees a fully built
        /// repository.
        /// </summary>
        private static volatile LogRepository instance;
        private LogLevel logLevel;
        private ConcurrentDictionary<String, ILogger> Loggers { get; set; }

        private LogRepository() {
            Loggers = new ConcurrentDictionary<String, ILogger>();
        }

        public static  LogRepository Instance {
            get {
                if (instance == null)
                {
                    lock(syncRoot) {
                        if (instance == null) {
                            instance = new LogRepository();
                        }
                    }
                }
                return instance;
            }
        }

        public LogLevel LogLevel {
            get {
                return logLevel;
            }
            set { 
                logLevel = value;
                // Loggers created later read the stored level when created, so they also match.
                foreach (var log in Loggers) {
                    log.Value.LogLevel = value;
                }
            }
        }

        /// <summary>
        /// Returns the stored logger for a name, or creates one with the current level on the first
        /// request and stores it.
        /// </summary>
        public ILogger this[string name] {
            get {
                ILogger logger;
                if (Loggers.TryGetValue(name, out logger))
                {
                    return logger;
                }
                else
                {
                    logger = new Trace.TraceSourceLogger(name, this.LogLevel);
                    Loggers.TryAdd(name, logger);
                    return logger;
                }
            }
        }
    }
}
