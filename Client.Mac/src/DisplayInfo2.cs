/*
 * Callback type and packed display-information layout. Pack = 1 removes padding, so displayId
 * starts right after five ushorts, at byte offset 10.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.RemoteDesktopManager
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate uint DisplayInfo2Callback(IntPtr context, IntPtr updateRect, IntPtr displayInfo2);

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct DisplayInfo2
	{
		public ushort version;
		public ushort globalDisplayWidth;
		public ushort globalDisplayHeight;
		public ushort globalBackingWidth;
		public ushort globalBackingHeight;
		public int displayId;
		public uint displayFlags;
		public ushort numberOfDisplays;
		
		/// <summary>
		/// Marshalled inline, displays must hold exactly 25 Display2 entries.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
		public Display2[] displays;
	}
}
