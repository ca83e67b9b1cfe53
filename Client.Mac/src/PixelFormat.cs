/*
 * Packed 16-byte layout matching the RFB pixel format: four byte fields, three ushort channel
 * maxima, three shifts, then three padding bytes, which must be present when marshalled.
 */
using System.Runtime.InteropServices;

namespace Daldevel.RemoteDesktopManager
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PixelFormat
	{
		public byte bitsPerPixel;
		public byte depth;
		public byte bigEndian;
		public byte trueColor;
		
		public ushort redMax;
		public ushort greenMax;
		public ushort blueMax;
		
		public byte redShift;
		public byte greenShift;
		public byte blueShift;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public byte[] padding;
	}
}
