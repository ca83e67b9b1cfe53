/*
 * Encoding identifiers whose values follow RFB encoding numbers, hence the gaps.
 */
namespace RemoteDesktopManager
{
	public enum Encoding
	{
		RAW = 0,
		HEXTILE = 5,
		ZLIB = 6,
		TIGHT = 7,
		ZRLE = 16
	}
}
