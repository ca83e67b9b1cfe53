/*
 * Declares cdecl mouse callbacks. Each takes a caller-supplied param and the input handle, then
 * the cursor, mode, position or state, and returns an int.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Native
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnInputOnMouseCursor(IntPtr param, IntPtr input, IntPtr cursor);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnInputOnMouseMode(IntPtr param, IntPtr input, byte mode);

    /// <summary>
    /// x and y are signed 16-bit values, so positions range from -32768 to 32767.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnInputOnMousePosition(IntPtr param, IntPtr input, byte flags, Int16 x, Int16 y);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnInputOnMouseState(IntPtr param, IntPtr input, byte state);
}
