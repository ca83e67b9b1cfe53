/*
 * Mirrors a native log message record as sequential fields; its text, file and function names
 * arrive as raw native pointers that must be converted before they can be used as strings.
 */
namespace Daldevel.Rdp.Native;

internal struct WLogMessage
{
	public uint Type;
	public uint Level;
	public IntPtr PrefixString;
	public IntPtr FormatString;
	public IntPtr TextString;
	public uint LineNumber;
	public IntPtr FileName;
	public IntPtr FunctionName;
	private IntPtr Data;
	private int Length;
	private IntPtr ImageData;
	private int ImageWidth;
	private int ImageHeight;
	private int ImageBpp;
	private IntPtr PacketData;
	private int PackageLength;
	private uint PacketFlags;
}
