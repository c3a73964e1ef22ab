/*
 * Mutable log record of level, message and exception, read by Logger.Log; a new entry starts at
 * Info with an empty message.
 */
using System;

namespace Belbedor.Framework.Logging
{
    public class LogEntry
    {
        public LogEntry()
        {
            Level = LogLevel.Info;
            Message = string.Empty;
            Exception = null;
        }

        public LogLevel Level { get; set; }
        public string Message { get; set; }
        public Exception Exception { get; set; }
    }
}
