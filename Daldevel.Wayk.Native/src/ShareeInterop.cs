/*
 * Declares the cdecl signatures for a sharee connection. They cover lifecycle events (activated,
 * authenticate, close, terminated) and channel open, start and close. They also cover graphics
 * updates, associate, capability and system-info messages, surface-list requests and responses, a
 * loopback check and certificate verification. The three Send delegates take an iface pointer
 * first, and every other delegate takes a ctx pointer first. Names, credentials, certificates and
 * messages all cross as raw IntPtr values that the handler must read itself.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Native
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnShareeActivated(IntPtr ctx, IntPtr sharee);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnShareeAuthenticate(IntPtr ctx, IntPtr credentials);

    /// <summary>
    /// The three channel delegates share one parameter shape, a name pointer, a 32-bit id and an
    /// iface pointer. They are still distinct types, so one delegate instance cannot stand in for
    /// another.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnShareeChannelClose(IntPtr ctx, IntPtr name, UInt32 id, IntPtr iface);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnShareeChannelOpen(IntPtr ctx, IntPtr name, UInt32 id, IntPtr iface);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnShareeChannelStart(IntPtr ctx, IntPtr name, UInt32 id, IntPtr iface);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnShareeClose(IntPtr ctx, UInt32 nstatus);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnShareeGraphicsUpdate(IntPtr ctx, IntPtr graphics);

    /// <summary>
    /// The bool result marshals as a 4-byte BOOL. The address stays a raw pointer, and the port is
    /// an unsigned 32-bit value.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool fnShareeIsConnectionLoopback(IntPtr ctx, IntPtr address, UInt32 port);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnShareeOnAssociateInfo(IntPtr ctx, IntPtr sharee, IntPtr info);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnShareeOnAssociateResponse(IntPtr ctx, IntPtr sharee, IntPtr response);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnShareeOnCapabilities(IntPtr ctx, IntPtr sharee, IntPtr capabilities);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnShareeOnSurfaceListReq(IntPtr ctx, IntPtr listReq);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnShareeOnSurfaceListRsp(IntPtr ctx, IntPtr listRsp);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnShareeOnSystemInfoRsp(IntPtr ctx, IntPtr sharee, IntPtr infoRsp);
    
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnShareeSendSystemInfoReq(IntPtr iface, UInt16 infoType);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnShareeSendUpdateRefresh(IntPtr iface, IntPtr refresh);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnShareeSendUpdateSuppress(IntPtr iface, IntPtr suppress);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnShareeTerminated(IntPtr ctx, IntPtr sharee);

    /// <summary>
    /// result and flags arrive as plain 32-bit values next to the raw certificate pointer.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnShareeVerifyCertificate(IntPtr ctx, IntPtr cert, UInt32 result, UInt32 flags);
}
