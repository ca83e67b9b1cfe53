/*
 * Declares the single native call that sets up logging in libDaldevelWayk, taking an Int32 level
 * plus native pointers for filter, path and file.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Tie.Shared
{
    public static class NativeNowLog
    {
        [System.Runtime.InteropServices.DllImport("libDaldevelWayk", EntryPoint = "NowLog_Init", CallingConvention = CallingConvention.Cdecl)]
        public static extern void NowLog_Init(Int32 logLevel, IntPtr logFilter, IntPtr logPath, IntPtr logFile);
    }
}
