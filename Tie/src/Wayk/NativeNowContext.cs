/*
 * Binds one native wait call that takes a sharee handle, a wait-all flag and a timeout in
 * milliseconds, and returns a raw UInt32 result.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowContext
    {
        [DllImport("libDaldevelWayk", EntryPoint = "NowContext_WaitForMultiple", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 WaitForMultipleObjects(IntPtr sharee, bool waitAll, int milliseconds);
    }
}
