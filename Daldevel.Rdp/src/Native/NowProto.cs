/*
 * Gives the NowProto context layout; Write (2) and Read (3) match the callback pointer slots that
 * follow handle and custom.
 */
using System.Runtime.InteropServices;

namespace Daldevel.Rdp.Native;

internal enum NowProtoFunctions
{
	Write = 2,
	Read = 3
}

internal struct NowProtoClientContext
{
	internal IntPtr handle;
	internal IntPtr custom;
	[MarshalAs(UnmanagedType.SysInt)]
	internal IntPtr Write;
	[MarshalAs(UnmanagedType.SysInt)]
	internal IntPtr Read;
}
