/*
 * Provides a lazily created, process-wide logger whose LogMessage writes one line to standard
 * error with the local time to the millisecond.
 */
using System;

namespace LORDELIN.Shared.Logging
{
    /// <summary>
    /// Writes one line per message to standard error: time, level, message.
    /// </summary>
    public class Logger
    {
        private static Logger instance = null;
        private static readonly object objLock = new object();

        public static Logger Instance
        {
            get
            {
                // This fast path skips the lock once the instance exists.
                if (instance != null)
                {
                    return instance;
                }

                lock (objLock)
                {
                    // The instance is checked again under the lock, so two threads racing past the
                    // first check still create only one instance.
                    if (instance == null)
                    {
                        instance = new Logger();
                    }
                    return instance;
                }
            }
        }

        private Logger()
        {
        }

        public void LogMessage(TracingLevel level, string message)
        {
            Console.Error.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}");
        }
    }
}
