/*
 * Sends diagnostic text to a log file, the local log database, both or neither, according to the
 * LocalLogRecord option read on every call. LogException formats message and stack trace, then
 * uses the same dispatch as LogString. All failures are swallowed, so logging never throws into
 * the caller.
 */
using System;
using System.IO;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager
{
    public static class LogHelper
    {
        public static void LogString(string text)
        {
            // Null or empty text returns before the option is read, so nothing is written.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            try
            {
                if (OptionManager.Options.LocalLogRecord == LocalLogRecordType.Both ||
                    OptionManager.Options.LocalLogRecord == LocalLogRecordType.FileOnly)
                {
                    // WriteLogFile catches its own errors, so under Both a failed file write still
                    // lets the database insert run.
                    WriteLogFile(FileManager.LogFileName, text);
                }

                if (OptionManager.Options.LocalLogRecord == LocalLogRecordType.Both ||
                    OptionManager.Options.LocalLogRecord == LocalLogRecordType.DatabaseOnly)
                {
                    LocalLogService.InsertLog(LocalLogType.Debug, text);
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

            // StackTrace is null for an exception that was never thrown, and Format renders null
            // as empty, so the text then ends with \r\n right after the message.
            string text = string.Format("{0}\r\n{1}", exception.Message, exception.StackTrace);

            try
            {
                if (OptionManager.Options.LocalLogRecord == LocalLogRecordType.Both ||
                    OptionManager.Options.LocalLogRecord == LocalLogRecordType.FileOnly)
                {
                    WriteLogFile(FileManager.LogFileName, text);
                }

                if (OptionManager.Options.LocalLogRecord == LocalLogRecordType.Both ||
                    OptionManager.Options.LocalLogRecord == LocalLogRecordType.DatabaseOnly)
                {
                    LocalLogService.InsertLog(LocalLogType.Debug, text);
                }
            }
            catch (Exception)
            {

            }
        }

        private static void WriteLogFile(string path, string text)
        {
            try
            {
                // AppendAllText creates the file if it is missing and adds no separator, so
                // entries run together unless the text supplies one.
                File.AppendAllText(path, text);
            }
            catch
            {

            }
        }
    }
}
