using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using System.IO;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace RemoteDesktopManager
{
    /// <summary>
    /// Writes log text to the file, the local log database, both or neither, as the LocalLogRecord
    /// option chooses, and swallows every exception so logging never throws to its caller.
    /// LogString logs text as given; LogException builds text from the message and stack trace. No
    /// newline is added after either.
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// File.AppendAllText creates the file when absent; any failure, such as a locked file, is
        /// dropped.
        /// </summary>
        static void InternalLogString(string filename, string text)
        {
            try
            {
                File.AppendAllText(filename, text);
            }
            catch
            {
            }
        }

        public static void LogString(string text)
        {
            // Null or empty text is skipped, so neither the file nor the database receives an
            // empty entry.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            try
            {
                // Both passes this check and the database one; any value matching neither writes
                // nothing.
                if (OptionManager.Options.LocalLogRecord == LocalLogRecordType.File || OptionManager.Options.LocalLogRecord == LocalLogRecordType.Both)
                {
                    InternalLogString(FileManager.LogFileName, text);
                }
                if (OptionManager.Options.LocalLogRecord == LocalLogRecordType.Database || OptionManager.Options.LocalLogRecord == LocalLogRecordType.Both)
                {
                    LocalLogService.InsertLog(LocalLogType.Client, text);
                }
            }
            catch (Exception)
            {

            }
        }

        public static void LogException(Exception exception)
        {
            if (exception == null)
            {
                return;
            }

            // A null StackTrace, as on an exception never thrown, concatenates as empty, leaving
            // the message and a newline.
            string text = exception.Message + "\n" + exception.StackTrace;

            try
            {
                if (OptionManager.Options.LocalLogRecord == LocalLogRecordType.File || OptionManager.Options.LocalLogRecord == LocalLogRecordType.Both)
                {
                    InternalLogString(FileManager.LogFileName, text);
                }
                if (OptionManager.Options.LocalLogRecord == LocalLogRecordType.Database || OptionManager.Options.LocalLogRecord == LocalLogRecordType.Both)
                {
                    LocalLogService.InsertLog(LocalLogType.Client, text);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
