/*
 * Declares cdecl keyboard callbacks. Each takes a context and a keyboard handle. Through them the
 * caller asks for key and toggle state and is told about output, shortcuts and toggles.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Native
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnKeyboardGetKeyState(IntPtr ctx, IntPtr keyboard, UInt32 key);

    /// <summary>
    /// Unlike the int results of the other callbacks here, this one returns an unsigned 16-bit
    /// value.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate UInt16 fnKeyboardGetToggleKeys(IntPtr ctx, IntPtr keyboard);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnKeyboardOnBeforeOutput(IntPtr ctx, IntPtr keyboard, UInt32 output);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnKeyboardOnOutput(IntPtr ctx, IntPtr keyboard, UInt32 output);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnKeyboardOnShortcut(IntPtr ctx, IntPtr keyboard, byte shortcut);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnKeyboardOnToggle(IntPtr ctx, IntPtr keyboard, UInt32 toggle);
}
