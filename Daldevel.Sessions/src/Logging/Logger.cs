/*
 * Each severity helper calls Log(level, ...), which builds a timestamped LogEntry and passes it to
 * Log(LogEntry), which raises OnLog. The logger keeps no entries itself, so output exists only
 * through subscribers, and Dispose detaches them all.
 */
using System;

namespace Daldevel.Sessions.Logging
{
    public class LogEntry
    {
        public LogEntry(ILogger logger, LogLevel level, string message, Exception exception, DateTime time)
        {
            Logger = logger;
            Exception = exception;
            Message = message;
            Time = time;
            Level = level;
        }

        private LogEntry() { }

        public ILogger Logger { get; private set; }
        public Exception Exception { get; private set; }
        public string Message { get; private set; }
        public DateTime Time { get; private set; }
        public LogLevel Level { get; private set; }
    }

    public class Logger : ILogger
    {
        public event LogEventHandler OnLog;

        public string Name { get; }

        /// <summary>
        /// A null name is accepted and stored as is.
        /// </summary>
        public Logger(string name = null)
        {
            this.Name = name;
        }

        public void Trace(string message, Exception ex = null) => this.Log(LogLevel.Trace, message, ex);
        public void Debug(string message, Exception ex = null) => this.Log(LogLevel.Debug, message, ex);
        public void Info(string message, Exception ex = null) => this.Log(LogLevel.Info, message, ex);
        public void Warning(string message, Exception ex = null) => this.Log(LogLevel.Warning, message, ex);
        public void Error(string message, Exception ex = null) => this.Log(LogLevel.Error, message, ex);
        public void Fatal(string message, Exception ex = null) => this.Log(LogLevel.Fatal, message, ex);

        /// <summary>
        /// Entries are stamped with DateTime.Now, which is local time, at the moment Log is called.
        /// </summary>
        public void Log(LogLevel level, string message, Exception ex = null)
        {
            this.Log(new LogEntry(this, level, message, ex, DateTime.Now));
        }

        /// <summary>
        /// An exception from any handler is swallowed. With several subscribers, a handler that
        /// throws stops the handlers after it from running for that entry. Overrides can reroute
        /// entries.
        /// </summary>
        protected virtual void Log(LogEntry entry)
        {
            try
            {
                this.OnLog?.Invoke(this, entry);
            }
            catch { /* Skip failed log */ }
        }

        /// <summary>
        /// Only removes subscribers. Logging after Dispose still works but reaches no one.
        /// </summary>
        public void Dispose()
        {
            this.OnLog = null;
        }
    }
}
