/*
 * Declares cdecl logon and password-change callbacks. The user name and passwords arrive as raw
 * pointers that the handler must convert.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Native
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnSrdOnChangePassword(IntPtr param, IntPtr srd, IntPtr username, IntPtr oldPassword, IntPtr newPassword);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int fnSrdOnLogon(IntPtr param, IntPtr srd, IntPtr username, IntPtr password);
}
