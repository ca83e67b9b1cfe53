/*
 * Declares cdecl callbacks that compare and match bookmarks, synthesize virtual-clipboard data and
 * receive service-discovery results.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Native
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnNowBookmarkCompare(IntPtr b1, IntPtr b2);

    /// <summary>
    /// By default a bool return marshals as a 4-byte Win32 BOOL, in which any nonzero value means
    /// true.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool fnNowBookmarkMatch(IntPtr bookmark, IntPtr param);

    /// <summary>
    /// data is passed by reference, so the callee can write a pointer back.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr fnNowClipboardSynthesize(IntPtr nowVirtualClipboard, UInt32 formatId, ref IntPtr data, UInt32 pSize);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnNowServiceDiscoveryCallback(IntPtr ctx, IntPtr result);
}
