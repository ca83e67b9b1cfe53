/*
 * Binds vsnprintf with the same managed signature from msvcrt, for use on Windows.
 */
using System.Runtime.InteropServices;

internal static class NativeMethodsWindows
{
    [DllImport("msvcrt", EntryPoint = "vsnprintf", CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern int FormatIntoBuffer(byte* buffer, nuint bufferSize, byte* format, nint vlist);
}
