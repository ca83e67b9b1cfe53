/*
 * Configures the root WLog logger of the DaldevelRdp library: its level, appender type and
 * appender settings. The constructor takes a process-wide static mutex and Dispose releases it.
 * While one thread holds a Log, other threads block in the constructor until it is disposed. A
 * Mutex belongs to the thread that acquired it, so Dispose must run on the thread that created the
 * instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Daldevel.Rdp.Native
{
    public class Log : IDisposable
    {
        public enum AppenderType : uint
        {
            Console = Log.Ffi.WLOG_APPENDER_CONSOLE,
            File = Log.Ffi.WLOG_APPENDER_FILE,
            Binary = Log.Ffi.WLOG_APPENDER_BINARY,
            Callback = Log.Ffi.WLOG_APPENDER_CALLBACK,
            Syslog = Log.Ffi.WLOG_APPENDER_SYSLOG,
            JournalD = Log.Ffi.WLOG_APPENDER_JOURNALD,
            Udp = Log.Ffi.WLOG_APPENDER_UDP,
            /// <summary>
            /// Upper-case alias with the same value as File.
            /// </summary>
            FILE = File,
            /// <summary>
            /// No appender of the caller's own: the engine's default, the console, kept quiet by
            /// the level the caller sets with it.
            /// </summary>
            NONE = Console,
        }

        private static class Ffi
        {
            /// <summary>
            /// The enum passes these values straight to the native appender-type call, so they must
            /// match the native constants.
            /// </summary>
            internal const uint WLOG_APPENDER_CONSOLE = 0;
            internal const uint WLOG_APPENDER_FILE = 1;
            internal const uint WLOG_APPENDER_BINARY = 2;
            internal const uint WLOG_APPENDER_CALLBACK = 3;
            internal const uint WLOG_APPENDER_SYSLOG = 4;
            internal const uint WLOG_APPENDER_JOURNALD = 5;
            internal const uint WLOG_APPENDER_UDP = 6;

            [DllImport("DaldevelRdp", EntryPoint = "csharp_WLog_GetRoot", CallingConvention = CallingConvention.Cdecl)]
            internal static extern IntPtr WLog_GetRoot();

            [DllImport("DaldevelRdp", EntryPoint = "csharp_WLog_SetLogLevel", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            internal static extern bool WLog_SetLogLevel(IntPtr log, uint logLevel);

            [DllImport("DaldevelRdp", EntryPoint = "csharp_WLog_SetLogAppenderType", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            internal static extern bool WLog_SetLogAppenderType(IntPtr log, uint logAppenderType);

            [DllImport("DaldevelRdp", EntryPoint = "csharp_WLog_GetLogAppender", CallingConvention = CallingConvention.Cdecl)]
            internal static extern IntPtr WLog_GetLogAppender(IntPtr log);

            [DllImport("DaldevelRdp", EntryPoint = "csharp_WLog_ConfigureAppender", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U1)]
            internal static extern bool WLog_ConfigureAppender(IntPtr appender, IntPtr setting, IntPtr value);
        }

        private static Mutex sync = new Mutex();
        private IntPtr root;

        public uint Level
        {
            // Write-only. The native call's success flag is dropped.
            set => Ffi.WLog_SetLogLevel(this.root, value);
        }

        public Log()
        {
            sync.WaitOne();
            this.root = Ffi.WLog_GetRoot();
        }

        public bool SetAppenderType(AppenderType type)
        {
            return Ffi.WLog_SetLogAppenderType(this.root, (uint) type);
        }

        public bool Configure(string setting, string value)
        {
            // The value is copied into a temporary UTF-8 buffer that is freed when this method
            // returns, after the native call has used it. A null value passes IntPtr.Zero.
            using var valuePtr = new CString(value);
            return this.Configure(setting, valuePtr);
        }

        public bool Configure(string setting, IntPtr pValue)
        {
            // The appender is looked up on every call, so settings go to the root logger's current
            // appender. If there is none, false is returned before the setting string is
            // allocated.
            IntPtr appender = Ffi.WLog_GetLogAppender(this.root);

            if (appender == IntPtr.Zero)
            {
                return false;
            }

            using var settingPtr = new CString(setting);

            return Ffi.WLog_ConfigureAppender(appender, settingPtr, pValue);
        }
        
        public void Dispose()
        {
            // Releases the mutex taken in the constructor, letting a waiting thread's constructor
            // go ahead; the root pointer is left as is.
            sync.ReleaseMutex();
        }
    }
}
