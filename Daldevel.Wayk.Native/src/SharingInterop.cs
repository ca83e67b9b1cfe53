/*
 * Declares cdecl suspend and resume callbacks for sharing. Suspend also receives a message
 * pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Native
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnSharingOnResume(IntPtr param, IntPtr sharing);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnSharingOnSuspend(IntPtr param, IntPtr sharing, IntPtr message);
}
