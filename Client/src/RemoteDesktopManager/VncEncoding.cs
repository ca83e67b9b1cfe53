/*
 * VNC encoding type numbers as they are defined by the RFB protocol.
 */
namespace RemoteDesktopManager
{
	public enum VncEncoding : uint
	{
		RAW = 0,
		HEXTILE = 5,
		ZLIB = 6,
		TIGHT = 7,
		ZRLE = 16
	}
}
