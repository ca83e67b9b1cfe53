/*
 * Declares cdecl close and write callbacks for a transport.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Native
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnTransportOnClose(IntPtr param);

    /// <summary>
    /// length is a signed int, so Marshal.Copy can take it directly when copying from data.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnTransportWrite(IntPtr ctx, IntPtr data, int length);
}
