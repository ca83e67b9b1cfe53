/*
 * Forwards managed log messages to the native logger at six levels. Each public method fills in
 * the caller's line number, file path and member name automatically. PrintMessage turns the tag,
 * message, file and module into NUL-terminated UTF-8 byte arrays and passes them with the numeric
 * level to one native print call.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    public class NowLog
    {
        /// <summary>
        /// When the optional parameters are left out, the compiler supplies the caller's line,
        /// source path and member name. VRB maps to the TRACE level.
        /// </summary>
        public static void WLog_VRB(string tag, string message, [CallerLineNumber] uint lineNumber = default(uint), [CallerFilePath] string file = "", [CallerMemberName] string module = "")
        {
            PrintMessage(NowLoggingLevel.WLOG_TRACE, tag, message, lineNumber, file, module);
        }

        public static void WLog_DBG(string tag, string message, [CallerLineNumber] uint lineNumber = default(uint), [CallerFilePath] string file = "", [CallerMemberName] string module = "")
        {
            PrintMessage(NowLoggingLevel.WLOG_DEBUG, tag, message, lineNumber, file, module);
        }

        public static void WLog_INFO(string tag, string message, [CallerLineNumber] uint lineNumber = default(uint), [CallerFilePath] string file = "", [CallerMemberName] string module = "")
        {
            PrintMessage(NowLoggingLevel.WLOG_INFO, tag, message, lineNumber, file, module);
        }

        public static void WLog_WARN(string tag, string message, [CallerLineNumber] uint lineNumber = default(uint), [CallerFilePath] string file = "", [CallerMemberName] string module = "")
        {
            PrintMessage(NowLoggingLevel.WLOG_WARN, tag, message, lineNumber, file, module);
        }

        public static void WLog_ERR(string tag, string message, [CallerLineNumber] uint lineNumber = default(uint), [CallerFilePath] string file = "", [CallerMemberName] string module = "")
        {
            PrintMessage(NowLoggingLevel.WLOG_ERROR, tag, message, lineNumber, file, module);
        }

        public static void WLog_FATAL(string tag, string message, [CallerLineNumber] uint lineNumber = default(uint), [CallerFilePath] string file = "", [CallerMemberName] string module = "")
        {
            PrintMessage(NowLoggingLevel.WLOG_FATAL, tag, message, lineNumber, file, module);
        }

        /// <summary>
        /// Each buffer is one byte longer than the encoded text. New byte arrays start zeroed, so
        /// that last byte stays 0 and ends the string. For example, tag "Net" gives 3 bytes plus 1,
        /// laid out as N, e, t, 0, and "é" encodes to two bytes plus the terminator.
        /// </summary>
        private static void PrintMessage(NowLoggingLevel level, string tag, string message, uint lineNumber, string file, string module)
        {
            var utf8tag = new byte[Encoding.UTF8.GetByteCount(tag) + 1]; // + '\0'
            Encoding.UTF8.GetBytes(tag).CopyTo(utf8tag, 0);

            var utf8message = new byte[Encoding.UTF8.GetByteCount(message) + 1]; // + '\0'
            Encoding.UTF8.GetBytes(message).CopyTo(utf8message, 0);

            var utf8file = new byte[Encoding.UTF8.GetByteCount(file) + 1]; // + '\0'
            Encoding.UTF8.GetBytes(file).CopyTo(utf8file, 0);

            var utf8module = new byte[Encoding.UTF8.GetByteCount(module) + 1]; // + '\0'
            Encoding.UTF8.GetBytes(module).CopyTo(utf8module, 0);

            // The argument order sent to native code differs from this method's own: tag, level,
            // line, file, module, then message.
            NativeNow.NowLog_PrintMessage(utf8tag, (uint)level, lineNumber, utf8file, utf8module, utf8message);
        }
    }
}
