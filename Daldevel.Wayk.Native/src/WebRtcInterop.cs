/*
 * Declares cdecl WebRTC callbacks for authorization, ICE candidates, candidate-pair and state
 * changes, token refreshes and ICE server enumeration. All of them except fnOnSdpIceServer return
 * an int.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Native
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnOnAuthorizationSuccess(IntPtr ctx);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnOnCandidate(IntPtr ctx, IntPtr candidate);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnOnIceMediaCandidate(IntPtr ctx, IntPtr candidate);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnOnNewRefreshJwt(IntPtr ctx);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnOnSelectedCandidatePairChange(IntPtr ctx, IntPtr pair);

    /// <summary>
    /// Unlike the others, param comes last here, and the bool return uses 4-byte BOOL marshaling.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool fnOnSdpIceServer(IntPtr server, IntPtr url, IntPtr param);

    /// <summary>
    /// NowIceState passes by value as its underlying integer type.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnOnStateChange(IntPtr ctx, NowIceState state);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnOnLicenseTokenChange(IntPtr context);
}
