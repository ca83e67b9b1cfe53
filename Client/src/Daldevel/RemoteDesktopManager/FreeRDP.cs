using System;
using System.Runtime.InteropServices;

namespace Daldevel.RemoteDesktopManager
{
	public delegate void VncDisplayChangeCallback(IntPtr context, IntPtr updateRect);

	public delegate int VncVerifyCertificateCallback(IntPtr context, IntPtr data, int size);

	public delegate void RegionUpdatedCallback(IntPtr context, int x, int y, int width, int height);

	public delegate void ServerClipboardCallback(IntPtr context, IntPtr text, int length);

	//This structure is sent back by the server to indicate the pixel format of the frames factory. This struct is sent by the server as the first data to stream on channel, no frame data could be parsed
	//before the reception of this packet.
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PixelFormat
	{
		/// <summary>
		/// Pack = 1 keeps this struct at 16 bytes with no gaps: 4 single bytes, 3 ushorts (6), 3
		/// shifts and 3 padding. Field order and sizes must match the wire data exactly.
		/// </summary>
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

		/// <summary>
		/// Marshalling needs exactly three bytes here to keep the struct at 16 bytes.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public byte[] padding;
	};

	//ARD Quality. It represents the amount of compression and quality of the frame.
	public enum ArdQuality : uint
	{
		/// <summary>
		/// Numbering starts at 1, so zero is not a named quality.
		/// </summary>
		Low = 1,
		Medium = 2,
		High = 3,
		Full = 4,
		Adaptive = 5
	}

	/// <summary>
	/// Cdecl must match the native caller. Keep the delegate instance referenced while native code
	/// holds it, or the collector may reclaim it.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate uint DisplayInfo2Callback(IntPtr context, IntPtr updateRect, IntPtr displayInfo2);

	//This data structure is used to notify the SDK that the screen resolution on the server has changed and that the client is now displaying part of the whole server screen.
	//This notification is only send if there is more than 1 monitor or if there is only 1 monitor that is not showing the entire screen. This structure holds list of Display
	//structure to indicate the region of the server screen the client is displaying
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct DisplayInfo2
	{
		/// <summary>
		/// With Pack = 1, displayId sits at offset 10, displayFlags at 14, numberOfDisplays at 18
		/// and displays at 20. numberOfDisplays tells how many of the 25 fixed display slots are
		/// filled.
		/// </summary>
		public ushort version;
		public ushort globalDisplayWidth;
		public ushort globalDisplayHeight;
		public ushort globalBackingWidth;
		public ushort globalBackingHeight;
		public int displayId;
		public uint displayFlags;
		//defines the number of display structures following
		public ushort numberOfDisplays;
		//the first element of the display array
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
		public Display2[] displays;
	};
}
