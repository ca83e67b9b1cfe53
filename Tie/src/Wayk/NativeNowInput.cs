/*
 * Binds the remote input object. GetInput obtains it from a sharee, IsEnabled and SetViewOnlyMode
 * query and change its state, RegisterCallback attaches the cursor, position and state mouse
 * handlers, and Free releases it. GetVirtualKeyCodeFromKeyCode converts a key code on its own and
 * takes no handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowInput
    {
        [DllImport("libDaldevelWayk", EntryPoint = "NowInput_Free", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Free(IntPtr input);

        [DllImport("libDaldevelWayk", EntryPoint = "NowShared_GetInput", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetInput(IntPtr sharee);

        [DllImport("libDaldevelWayk", EntryPoint = "NowInput_IsEnabled", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsEnabled(IntPtr input);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 MouseCursorCallback(IntPtr ctx, IntPtr input, IntPtr cursor);

        /// <summary>
        /// flags is a single byte and the coordinates are UInt16, so each axis ranges from 0 to
        /// 65535.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 MousePositionCallback(IntPtr ctx, IntPtr input, Byte flags, UInt16 x, UInt16 y);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 MouseStateCallback(IntPtr ctx, IntPtr input, Byte state);

        /// <summary>
        /// The first parameter keeps the name auth, and the delegate must stay referenced while the
        /// library can call it.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowInput_RegisterCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool RegisterCallback(IntPtr auth, string name, System.Delegate function, IntPtr param);

        /// <summary>
        /// Bound to NowInput_ToggleViewOnlyMode and passes only the handle, with no value for the
        /// mode.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowInput_ToggleViewOnlyMode", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetViewOnlyMode(IntPtr input);

        [DllImport("libDaldevelWayk", EntryPoint = "NowTie_GetVirtualKeyCodeFromKeyCode", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 GetVirtualKeyCodeFromKeyCode(UInt32 keycode, UInt32 flags);
    }
}
