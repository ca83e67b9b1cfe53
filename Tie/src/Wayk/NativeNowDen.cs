/*
 * Declares entry points for a native object from the library in NativeNow.LibName. Get takes a URL
 * and returns an opaque pointer that each other call takes first. Besides the EditEnter and
 * EditLeave pair, there are setters for enabled state, URL, on-demand mode and settings, plus
 * Start, RegisterCallback and Resolve. Five calls return an int status, while EditLeave and
 * RegisterCallback return bool.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowDen
    {
        /// <summary>
        /// Cdecl shape taking a context pointer and an int and returning int; RegisterCallback
        /// accepts any Delegate, so this is one shape it can receive.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnDenClientOnStateChangeCallback(IntPtr ctx, int info);

        [DllImport(NativeNow.LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NowDen_EditEnter")]
        public static extern void EditEnter(IntPtr den);

        [DllImport(NativeNow.LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NowDen_SetEnabled")]
        public static extern int SetEnabled(IntPtr den, bool enabled);

        [DllImport(NativeNow.LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NowDen_SetUrl")]
        public static extern int SetUrl(IntPtr den, [MarshalAs(UnmanagedType.LPStr)]string url);

        [DllImport(NativeNow.LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NowDen_EditLeave")]
        public static extern bool EditLeave(IntPtr den);

        [DllImport(NativeNow.LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NowDen_SetSettings")]
        public static extern void SetSettings(IntPtr den, IntPtr settings);

        [DllImport(NativeNow.LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NowDen_Get")]
        public static extern IntPtr Get([MarshalAs(UnmanagedType.LPStr)] string url);

        [DllImport(NativeNow.LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NowDen_Start")]
        public static extern int Start(IntPtr den);

        [DllImport(NativeNow.LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NowDen_SetOnDemand")]
        public static extern int SetOnDemand(IntPtr den, bool onDemand);

        /// <summary>
        /// The callback is typed as Delegate, so no signature is checked at compile time. The
        /// marshaller builds a function pointer from whatever delegate is passed, and its
        /// UnmanagedFunctionPointer attribute sets the calling convention. That pointer is valid
        /// only while the delegate is reachable, so the caller must keep a reference for as long as
        /// native code may call it.
        /// </summary>
        [DllImport(NativeNow.LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NowDen_RegisterCallback")]
        public static extern bool RegisterCallback(IntPtr den, [MarshalAs(UnmanagedType.LPStr)] string name, Delegate function, IntPtr param);

        /// <summary>
        /// cancelEvent is a raw native handle rather than a managed WaitHandle, and IntPtr.Zero
        /// passes none.
        /// </summary>
        [DllImport(NativeNow.LibName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "NowDen_Resolve")]
        public static extern int Resolve(IntPtr den, [MarshalAs(UnmanagedType.LPStr)] string name, UInt32 peerId, int timeout, IntPtr cancelEvent);
    }
}
