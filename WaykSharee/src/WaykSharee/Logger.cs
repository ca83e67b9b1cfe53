using System;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using System.Collections.Generic;

namespace WaykSharee
{
    public class LogEntry
    {
        public LogType Type { get; }
        public string Message { get; }

        public LogEntry(LogType type, string message)
        {
            Type = type;
            Message = message;
        }
    }

    /// <summary>
    /// Logging but with some custom options.
    /// Has support for logging to console, to file or to memory
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Log drops types not in LogFilter; file output only happens when LogFilePath is
        /// non-blank.
        /// </summary>
        public static LoggerSettings Settings { get; } = new LoggerSettings();

        public delegate void LogEventHandler(LogEntry entry);
        public static event LogEventHandler OnLog;

        public class LoggerSettings
        {
            public LogType LogFilter { get; set; } = LogType.All;
            public bool LogTime { get; set; } = true;
            public bool LogThread { get; set; } = true;

            public bool LogToConsole { get; set; } = false;
            public bool LogToMemory { get; set; } = false;

            public string LogFilePath { get; set; } = null;
        }

        /// <summary>
        /// Adds a log type to enable logging that type of message
        /// It adds it to the filter
        /// </summary>
        /// <param name="logType"></param>
        public static void EnableLogType(LogType logType)
        {
            Logger.Settings.LogFilter |= logType;
        }

        /// <summary>
        /// Disables a log in the filter
        /// can remove multiple logs with LogType.info|LogType.warning
        /// </summary>
        /// <param name="logType"></param>
        public static void DisableLogType(LogType logType)
        {
            // Clears the given bits, so several types can be removed at once.
            Logger.Settings.LogFilter &= ~logType;
        }
        
        /// <summary>
        /// Called internally by logging functions. Determines where we should log messages to.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="logType"></param>
        private static void Log(string message, LogType logType)
        {
            // HasFlag is true only if every bit of logType is set in the filter.
            if (Settings.LogFilter.HasFlag(logType))
            {
                // The lock keeps prefix building and all outputs of one entry together, so
                // concurrent entries do not interleave.
                lock (logLock)
                {
                    string logString = string.Format("[{0}]", logType);

                    if (Settings.LogThread)
                    {
                        string threadName = Thread.CurrentThread.ManagedThreadId == 1 ? "MainThread" : (Thread.CurrentThread.IsBackground ? "Background Thread" : "Thread");
                        logString += string.Format("[{0}({1})] ", threadName, Thread.CurrentThread.ManagedThreadId);
                    }
                    if (Settings.LogTime)
                    {
                        logString += "[" + DateTime.Now.ToString() + "] ";
                    }

                    logString += message;

                    LogToConsole(logString);
                    LogToMemory(logString);
                    LogToFile(logString);

                    OnLog?.Invoke(new LogEntry(logType, logString));
                }
            }
        }

        /// <summary>
        /// Info about a state
        /// </summary>
        /// <param name="message"></param>
        public static void Message(string message)
        {
            Log(message, LogType.Message);
        }

        /// <summary>
        /// Info about a state
        /// </summary>
        /// <param name="message"></param>
        public static void Info(string message)
        {
            Log(message, LogType.Info);
        }

        /// <summary>
        /// Debug messages
        /// </summary>
        /// <param name="message"></param>
        public static void Debug(string message)
        {
            Log(message, LogType.Debug);
        }

        /// <summary>
        /// Traces a method call
        /// </summary>
        public static void Trace()
        {
            // Frame 1 is the caller of Trace, so its name is logged.
            Log(new StackTrace().GetFrame(1).GetMethod().Name, LogType.Trace);
        }

        /// <summary>
        /// Traces a method call with a message
        /// </summary>
        /// <param name="message"></param>
        public static void Trace(string message)
        {
            Log(message, LogType.Trace);
        }

        /// <summary>
        /// Warnings
        /// </summary>
        /// <param name="message"></param>
        public static void Warning(string message)
        {
            Log(message, LogType.Warning);
        }

        /// <summary>
        /// Errors
        /// </summary>
        /// <param name="message"></param>
        public static void Error(string message)
        {
            Log(message, LogType.Error);
        }

        /// <summary>
        /// Fatal Errors
        /// </summary>
        /// <param name="message"></param>
        public static void Fatal(string message)
        {
            Log(message, LogType.Fatal);
        }

        /// <summary>
        /// Exceptions
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="recursive"></param>
        public static void Exception(Exception ex, bool recursive = true)
        {
            Log(ex.Message, LogType.Exception);
            Log(ex.StackTrace, LogType.Exception);

            if (recursive)
            {
                /// Checks if exception is an aggregate exception (many exceptions)
                if (ex is AggregateException)
                {
                    Log("InnerExceptions :", LogType.Exception);

                    foreach (Exception exception in (ex as AggregateException).InnerExceptions)
                    {
                        // Each inner exception is logged recursively, including any nested
                        // aggregates.
                        Logger.Exception(exception); //Recursive
                    }
                }
                else if (ex.InnerException != null) //Single Exception
                {
                    Log("InnerException :", LogType.Exception);
                    Logger.Exception(ex.InnerException); //Recursive
                }
            }
        }

        /// <summary>
        /// Logs out to console
        /// </summary>
        /// <param name="message"></param>
        private static void LogToConsole(string message)
        {
            if (Settings.LogToConsole)
            {
                Console.WriteLine(message);
            }
        }

        /// <summary>
        /// Stores logs in memory
        /// </summary>
        /// <param name="message"></param>
        private static void LogToMemory(string message)
        {
            if (Settings.LogToMemory)
            {
                logs.Add(message);
            }
        }

        /// <summary>
        /// Logs out to file
        /// </summary>
        /// <param name="message"></param>
        private static void LogToFile(string message)
        {
            if (!string.IsNullOrWhiteSpace(Settings.LogFilePath))
            {
                try
                {
                    // Opens and appends per message; a failure is reported to the console and
                    // never thrown.
                    File.AppendAllLines(Settings.LogFilePath, new string[] { message });
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Failed to log to file " + Settings.LogFilePath + ", " + ex.Message);
                }
            }
        }

        public static void ClearLogFile()
        {
            if (!string.IsNullOrWhiteSpace(Settings.LogFilePath))
            {
                try
                {
                    File.Delete(Settings.LogFilePath);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Failed to log to file " + Settings.LogFilePath + ", " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Lock for thread-safety when logging
        /// </summary>
        private static readonly object logLock = new object();

        /// <summary>
        /// Logs stored in memory
        /// </summary>
        private static List<string> logs = new List<string>();


        /// <summary>
        /// Creates a string containinging the time
        /// </summary>
        public static string CreateFileNameWithTime(string prefix = "", string suffix = ".log")
        {
            DateTime now = DateTime.Now;
            // Hour, minute, second and milliseconds without padding: 9:05:03.007 gives "9-5-3-7".
            return (prefix + string.Format("{0}-{1}-{2}-{3}", now.Hour, now.Minute, now.Second, now.Millisecond) + suffix);
        }

        public static void PrintLogsToConsole()
        {
            lock (logLock)
            {
                foreach(string log in logs)
                {
                    Console.WriteLine(log);
                }
            }
        }

    }
}
