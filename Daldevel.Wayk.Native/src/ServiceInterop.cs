/*
 * Declares cdecl service notifications: connect, changes to access-control, channel, den and
 * sharer state, and a negotiation that passes a friendly name and text as raw pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Native
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnServiceOnAccessControlStateChange(IntPtr ctx, UInt16 id, UInt16 state);

    /// <summary>
    /// The state enums pass by value as their underlying integer type, so their values must line up
    /// with the native numbering.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnServiceOnChannelStateChange(IntPtr ctx, NowChannelState state, IntPtr name);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnServiceOnConnect(IntPtr ctx);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnServiceOnDenStateChange(IntPtr ctx, NowDenState state, IntPtr sourceId);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnServiceOnPfpNegotiate(IntPtr ctx, IntPtr friendlyName, IntPtr friendlyText);

    /// <summary>
    /// Both bool parameters use the default 4-byte BOOL marshaling.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnServiceOnSharerStateChange(IntPtr ctx, bool sharingActive, bool sharingPaused);
}
