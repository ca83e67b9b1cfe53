/*
 * Binds the clipboard channel. Delegates are attached by name through SetCallback, Start and Stop
 * run and halt the channel, and Free releases it. The capture delegate receives only an interface
 * pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowClipboard
    {
        [DllImport("libDaldevelWayk", EntryPoint = "NowClipboardChannelEx_Free", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Free(IntPtr channel);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 ClipboardStartCaptureCallback(IntPtr iface);

        /// <summary>
        /// Uses the same NowTie_SetCallback entry point as NativeNowFileTransfer.SetCallback, and
        /// unlike the RegisterCallback bindings it takes no param pointer.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowTie_SetCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetCallback(IntPtr channel, string name, System.Delegate function);

        [DllImport("libDaldevelWayk", EntryPoint = "NowClipboardChannel_Start", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Start(IntPtr channel);

        [DllImport("libDaldevelWayk", EntryPoint = "NowClipboardChannel_Stop", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Stop(IntPtr channel);
    }
}
