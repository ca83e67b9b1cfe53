/*
 * Declares the cdecl signatures for a local session: getting and checking an event handle, start
 * and stop, and channel events. It also covers access-control requests and replies that carry a
 * 16-bit id, and requests to show chat, file-transfer or send-file views.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Native
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnLocalCheckEventHandle(IntPtr ctx);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr fnLocalGetEventHandle(IntPtr ctx);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnLocalOnAccessControlRequest(IntPtr ctx, UInt16 id, UInt16 timeout);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnLocalOnChannelEvent(IntPtr ctx, UInt32 eventId);

    /// <summary>
    /// The three show callbacks and both access-control delegates return void, so they give native
    /// code no status.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnLocalOnShowChatWindow(IntPtr ctx);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnLocalOnShowFileTransfers(IntPtr ctx);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnLocalOnShowSendFile(IntPtr ctx);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnLocalSendAccessRequestRsp(IntPtr ctx, UInt16 id, UInt16 reason);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnLocalStart(IntPtr ctx);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnLocalStop(IntPtr ctx);
}
