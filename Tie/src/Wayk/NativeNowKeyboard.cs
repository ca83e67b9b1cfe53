/*
 * Binds a keyboard object that GetKeyboard creates and Free releases. Input feeds it an int, and
 * RegisterCallback attaches the toggle-key query, key state, output and toggle handlers, each of
 * which receives the context, the keyboard handle and, where one applies, an int.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowKeyboard
    {
        /// <summary>
        /// Maps to NowKeyboard_New, so each call yields a handle that must later be passed to Free.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowKeyboard_New", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetKeyboard();

        [DllImport("libDaldevelWayk", EntryPoint = "NowKeyboard_Input", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Input(IntPtr keyboard, int input);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 OnKeyboardGetToggleKeysCallback(IntPtr ctx, IntPtr keyboard);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 OnKeyboardKeyStateCallback(IntPtr ctx, IntPtr keyboard, int key);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 OnKeyboardOuputCallback(IntPtr ctx, IntPtr keyboard, int output);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 OnKeyboardToggleCallback(IntPtr ctx, IntPtr keyboard, int toggle);

        [DllImport("libDaldevelWayk", EntryPoint = "NowKeyboard_RegisterCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool RegisterCallback(IntPtr auth, string name, System.Delegate function, IntPtr param);

        [DllImport("libDaldevelWayk", EntryPoint = "NowKeyboard_Free", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Free(IntPtr keyboard);
    }
}
