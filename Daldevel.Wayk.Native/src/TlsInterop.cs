/*
 * Declares a cdecl certificate-verification callback. It takes raw pointers for the certificate,
 * hostname, url and result, plus 32-bit flags.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Native
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnVerifyX509Certificate(IntPtr param, IntPtr cert, IntPtr hostname, IntPtr url, IntPtr result, UInt32 flags);
}
