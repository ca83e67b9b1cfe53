/*
 * Binds the access-control functions of libDaldevelWayk. GetAccess turns a sharee handle into an
 * access handle, which the request, query and callback-registration calls then take as their first
 * argument, each keyed by a ushort id. Callbacks registered by name receive the context, the
 * access handle and the id, and the failure callback also gets a reason code that GetReasonText
 * can turn into native text.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowAccess
    {
        /// <summary>
        /// The delegate is marshaled to a native function pointer that the library keeps, so the
        /// managed delegate must stay referenced for as long as callbacks can arrive; param is
        /// passed through unchanged.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowAccessControl_RegisterCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool RegisterCallback(IntPtr access, string name, System.Delegate function, IntPtr param);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 AccessControlEnableCallback(IntPtr ctx, IntPtr access, ushort id);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 AccessControlFailureCallback(IntPtr ctx, IntPtr access, ushort id, ushort reason);

        [DllImport("libDaldevelWayk", EntryPoint = "NowShared_GetAccessControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetAccess(IntPtr sharee);

        [DllImport("libDaldevelWayk", EntryPoint = "NowAccessControl_SendRequest", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendRequest(IntPtr access, ushort id, ushort timeout);

        [DllImport("libDaldevelWayk", EntryPoint = "NowAccessControl_IsEnabled", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsEnabled(IntPtr access, ushort id);

        [DllImport("libDaldevelWayk", EntryPoint = "NowAccessControl_CanEnable", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CanEnable(IntPtr access, ushort id);

        /// <summary>
        /// id and reason are int here, so the ushort values delivered to
        /// AccessControlFailureCallback widen without loss; the result is a raw pointer to native
        /// text, which the caller must convert.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowAccessControl_GetReasonText", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetReasonText(int id, int reason);
    }
}
