/*
 * Declares cdecl surface-manager callbacks for list and select requests and responses. The list
 * signatures match fnShareeOnSurfaceListReq and Rsp, but the delegate types are not
 * interchangeable.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Native
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnSurfaceManagerOnListReq(IntPtr ctx, IntPtr listReq);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnSurfaceManagerOnListRsp(IntPtr ctx, IntPtr listRsp);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnSurfaceManagerOnSelectReq(IntPtr ctx, IntPtr selectReq);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnSurfaceManagerOnSelectRsp(IntPtr ctx, IntPtr selectRsp);
}
