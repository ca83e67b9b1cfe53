/*
 * Declares cdecl accept and return callbacks. Each takes a context and a native sharer pointer and
 * returns an int.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Native
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnServerOnAccept(IntPtr ctx, IntPtr sharer);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnServerOnReturn(IntPtr ctx, IntPtr sharer);
}
