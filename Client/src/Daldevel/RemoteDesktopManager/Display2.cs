using System.Runtime.InteropServices;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// One display of the server, as DisplayInfo2 lists them. With Pack = 1 there is no padding:
	/// the layout is the one the tree's VNC library gives the same native record.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct Display2
	{
		public double backingScaleFactor;
		public double displayScaleFactor;

		public uint displayId;
		public short displayTop;
		public short displayLeft;
		public short displayBottom;
		public short displayRight;
		public short backingTop;
		public short backingLeft;
		public short backingBottom;
		public short backingRight;

		public uint displayFlags;
		public PixelFormat pixelFormat;

		/// <summary>
		/// The size of the backing rectangle, in pixels.
		/// </summary>
		public int Width => backingRight - backingLeft;

		public int Height => backingBottom - backingTop;

		/// <summary>
		/// Bit 0 of displayFlags marks the primary display.
		/// </summary>
		public bool IsPrimary => (displayFlags & 0x00000001) != 0;
	}
}
