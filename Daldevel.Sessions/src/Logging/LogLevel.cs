/*
 * Declares the log event callback signature and the LogLevel flags, where each level has its own
 * bit.
 */
using System;

namespace Daldevel.Sessions.Logging
{
    public delegate void LogEventHandler(Logger logger, LogEntry entry);

    [Flags]
    public enum LogLevel
    {
        None = 0,
        Fatal = 1,
        Error = 2,
        Warning = 4,
        Info = 8,
        Debug = 16,
        Trace = 32,
        /// <summary>
        /// 1+2+4+8+16+32, so All equals 63.
        /// </summary>
        All = Fatal | Error | Warning | Info | Debug | Trace
    }
}
