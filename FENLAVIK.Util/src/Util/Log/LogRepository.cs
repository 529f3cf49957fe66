/*
 * Keeps one process-wide set of named loggers. The first request for a name creates a
 * TraceSourceLogger, and later requests return that same logger. Setting LogLevel stores the level
 * and copies it to every logger already made; loggers made later receive it through their
 * constructor.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace FENLAVIK.Util.Log
{
    public class LogRepository
    {
		private static volatile LogRepository instance;
        private ConcurrentDictionary<string, ILogger> Loggers { get; set; }
        private LogLevel logLevel;
		private static object syncRoot = new object();
		
		private LogRepository()
        {
            Loggers = new ConcurrentDictionary<string, ILogger>();
        }

		public static LogRepository Instance {
			get {
				// The unlocked check avoids locking once the instance exists. The second check,
				// under the lock, keeps two threads that both saw null from each making an
				// instance.
				if (instance == null) {
					lock(syncRoot) {
						if (instance == null)
							instance = new LogRepository();
					}
				}
				return instance;
			}
		}

        public LogLevel LogLevel
        {
            set
            {
                logLevel = value;
                foreach(var l in Loggers)
                {
                    l.Value.LogLevel = value;
                }
            }
            get
            {
                return logLevel;
            }
        }

        public ILogger this[string name]
        {
            get
            {
                ILogger ret;
                if (Loggers.TryGetValue(name, out ret))
                {
                    return ret;
                }
                else
                {
                    ret = new Trace.TraceSourceLogger(name, this.LogLevel);
                    Loggers.TryAdd(name, ret);
                    return ret;                    
                }
            }
        }
        
    }
}
