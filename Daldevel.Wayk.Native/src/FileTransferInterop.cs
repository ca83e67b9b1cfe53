/*
 * Declares the cdecl function-pointer signatures for file transfer. There are three groups:
 * message senders, session accessors and controls. Each sender takes a context and a pointer to a
 * native request, response or data message and returns an int. Each accessor reads one value from
 * a native session handle. The controls are start, stop, suspend and the update interval. Every
 * structure crosses as a raw IntPtr, so the managed side builds or reads it itself. While native
 * code holds a pointer made from one of these delegates, the delegate must stay referenced from
 * managed code, or the garbage collector may free it.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Native
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnFileTransferSendCreateReq(IntPtr ctx, IntPtr createReq);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnFileTransferSendCreateRsp(IntPtr ctx, IntPtr createRsp);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnFileTransferSendData(IntPtr ctx, IntPtr data);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnFileTransferSendResumeReq(IntPtr ctx, IntPtr resumeReq);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnFileTransferSendResumeRsp(IntPtr ctx, IntPtr resumeRsp);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnFileTransferSendRetryReq(IntPtr ctx, IntPtr retryReq);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnFileTransferSendRetryRsp(IntPtr ctx, IntPtr retryRsp);
    
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnFileTransferSendSuspendReq(IntPtr ctx, IntPtr suspendReq);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnFileTransferSendSuspendRsp(IntPtr ctx, IntPtr suspendRsp);

    /// <summary>
    /// The name comes back as a bare pointer with no string marshaling applied, so the caller
    /// converts it. The signature does not say who frees it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr fnFileTransferSessionGetName(IntPtr session);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr fnFileTransferSessionGetPath(IntPtr session);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ushort fnFileTransferSessionGetId(IntPtr session);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr fnFileTransferSessionGetFileName(IntPtr session);

    /// <summary>
    /// Both sizes are unsigned 64-bit values, so anything above 2^63 - 1 overflows if it is cast to
    /// long.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ulong fnFileTransferSessionGetFileSize(IntPtr session);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ulong fnFileTransferSessionGetTransferSize(IntPtr session);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void fnFileTransferSetUpdateInterval(IntPtr ctx, uint updateInterval);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnFileTransferStart(IntPtr ctx);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnFileTransferStop(IntPtr ctx);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnFileTransferSuspend(IntPtr ctx, IntPtr session);
}
