/*
 * Declares cdecl read and write hooks. Each takes two raw pointers and returns an int.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Native
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnProtoRead(IntPtr s, IntPtr ptr);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnProtoWrite(IntPtr s, IntPtr ptr);
}
