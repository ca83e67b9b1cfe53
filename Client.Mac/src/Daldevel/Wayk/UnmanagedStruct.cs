/*
 * Sequential layout mirroring a native struct; rect is marshalled inline as exactly four ushorts.
 */
using System.Runtime.InteropServices;

namespace Daldevel.Wayk
{
	[StructLayout(LayoutKind.Sequential)]
	public struct UnmanagedStruct
	{
		public ushort size;
		public ushort flags;
		public ushort surfaceId;
		public ushort orientation;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public ushort[] rect;
	}
}
