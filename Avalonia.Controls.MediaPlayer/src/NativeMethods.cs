/*
 * Binds C vsnprintf from libc to format a native argument list into a byte buffer.
 */
using System.Runtime.InteropServices;

internal static class NativeMethods
{
    /// <summary>
    /// Writes at most bufferSize bytes, including the terminating zero, and returns the full
    /// length; for example, 16 bytes for 20 characters keeps 15 plus the zero and returns 20.
    /// </summary>
    [DllImport("libc", EntryPoint = "vsnprintf", CallingConvention = CallingConvention.Cdecl)]
    public unsafe static extern int FormatIntoBuffer(byte* buffer, nuint bufferSize, byte* format, nint vlist);
}
