/*
 * Declares managed mirrors of native clipboard-redirection messages, bitmap headers and the
 * clipboard client context. Their fields follow sequential declaration order, so marshaled offsets
 * follow that order too. Most message structs begin with a CLIPRDR_HEADER, so code that needs only
 * the message type, flags and length can read that prefix first. Callbacks in CliprdrClientContext
 * are held as raw pointers, and CliprdrFunctions numbers each one by its pointer-sized slot in
 * that struct.
 */
using System.Runtime.InteropServices;

namespace Daldevel.Rdp.Native;

/// <summary>
/// Each value is the pointer-sized slot index of the callback with the same name in
/// CliprdrClientContext, counted after handle at 0 and custom at 1; in a 64-bit process
/// MonitorReady (4) sits at byte offset 32.
/// </summary>
internal enum CliprdrFunctions
{
	ServerCapabilities = 2,
	ClientCapabilities = 3,
	MonitorReady = 4,
	TempDirectory = 5,
	ClientFormatList = 6,
	ServerFormatList = 7,
	ClientFormatListResponse = 8,
	ServerFormatListResponse = 9,
	ClientLockClipboardData = 10,
	ServerLockClipboardData = 11,
	ClientUnlockClipboardData = 12,
	ServerUnlockClipboardData = 13,
	ClientFormatDataRequest = 14,
	ServerFormatDataRequest = 15,
	ClientFormatDataResponse = 16,
	ServerFormatDataResponse = 17,
	ClientFileContentsRequest = 18,
	ServerFileContentsRequest = 19,
	ClientFileContentsResponse = 20,
	ServerFileContentsResponse = 21,
}

public struct CLIPRDR_FILE_CONTENTS_REQUEST
{
	internal CLIPRDR_HEADER common;
	internal uint streamId;
	internal uint listIndex;
	internal uint dwFlags;
	/// <summary>
	/// The 64-bit stream position is split into halves: position = (nPositionHigh &lt;&lt; 32) |
	/// nPositionLow, so high 1 and low 16 give 4294967312.
	/// </summary>
	internal uint nPositionLow;
	internal uint nPositionHigh;
	internal uint cbRequested;
	/// <summary>
	/// NativeBoolean marshals this flag as one byte, and three padding bytes follow it, so
	/// clipDataId still starts on a 4-byte boundary at offset 36.
	/// </summary>
	[MarshalAs(NativeBoolean.BooleanType)]
	private bool haveClipDataId;
	internal uint clipDataId;
}

public struct CLIPRDR_FILE_CONTENTS_RESPONSE
{
	internal CLIPRDR_HEADER common;
	internal uint streamId;
	internal uint cbRequested;
	/// <summary>
	/// Holds only the address of the returned bytes, whose count is cbRequested; the struct itself
	/// carries no data.
	/// </summary>
	internal IntPtr requestedData;
}

public struct CLIPRDR_FORMAT_DATA_REQUEST
{
	internal CLIPRDR_HEADER common;
	public uint requestedFormatId;
}

public struct CLIPRDR_FORMAT_DATA_RESPONSE
{
	public CLIPRDR_HEADER common;
	/// <summary>
	/// No size field sits beside this pointer; the only length in the struct is common.dataLen.
	/// </summary>
	public IntPtr requestedFormatData;
}

public struct CLIPRDR_FORMAT_LIST
{
	internal CLIPRDR_HEADER common;
	public uint numFormats;
	/// <summary>
	/// Native array pointer with numFormats entries; a count of zero leaves nothing to read through
	/// it.
	/// </summary>
	public IntPtr formats;
}

/// <summary>
/// Eight bytes in total: two 16-bit fields, then dataLen, which already starts at offset 4 and
/// needs no padding.
/// </summary>
public struct CLIPRDR_HEADER
{
	internal short msgType;
	public short msgFlags;
	public uint dataLen;
}

/// <summary>
/// Four single-byte fields with no padding, so each entry is exactly 4 bytes with its bytes in
/// declared order.
/// </summary>
internal struct RGBQUAD
{
#pragma warning disable IDE1006
	/// <summary>GET BLUE VALUE FROM THIS MEMBER OF THE STRUCTURE.</summary>
	private byte rgbBlue;
	/// <summary>GET GREEN VALUE FROM THIS MEMBER OF THE STRUCTURE.</summary>

	private byte rgbGreen;
	/// <summary>GET RED VALUE FROM THIS MEMBER OF THE STRUCTURE.</summary>
	private byte rgbRed;
	/// <summary>NOT USED, MUST BE ZERO.</summary>
	private byte rgbReserved;
#pragma warning restore IDE1006
}

/// <summary>
/// Pack = 2 leaves this layout unchanged because the fields total 40 bytes with no gaps.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 2)]
internal struct BITMAPINFOHEADER
{
#pragma warning disable IDE1006
	public uint biSize;
	public int biWidth;
	public int biHeight;
	public ushort biPlanes;
	public ushort biBitCount;
	public uint biCompression;
	public uint biSizeImage;
	public int biXPelsPerMeter;
	public int biYPelsPerMeter;
	public uint biClrUsed;
	public uint biClrImportant;
#pragma warning restore IDE1006
}

/// <summary>
/// Pack = 2 lets bfSize start at offset 2, right after bfType, which gives a 14-byte header;
/// default packing would move it to offset 4 and make the struct 16 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 2)]
internal struct BITMAPFILEHEADER
{
#pragma warning disable IDE1006
	public UInt16 bfType;
	public UInt32 bfSize;
	public UInt16 bfReserved1;
	public UInt16 bfReserved2;
	public UInt32 bfOffBits;
#pragma warning restore IDE1006
}

struct CLIPRDR_CAPABILITY_SET
{
	internal Int16 capabilitySetType;
	internal Int16 capabilitySetLength;
}

struct CLIPRDR_CAPABILITIES
{
	internal CLIPRDR_HEADER common;
	internal UInt32 cCapabilitiesSets;
	/// <summary>
	/// Native pointer to the capability sets; cCapabilitiesSets gives how many it covers.
	/// </summary>
	internal IntPtr capabilitySets;
}

struct CLIPRDR_FILEDESCRIPTOR
{
	internal UInt32 flags;
	/// <summary>
	/// ByValArray embeds each byte array inline at its SizeConst length (32, 16 and 520 bytes), so
	/// the struct has a fixed size and no pointers.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	internal byte[] reserved1;
	internal UInt32 fileAttributes;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
	internal byte[] reserved2;
	internal UInt64 lastWriteTime;
	/// <summary>
	/// The file size is split like the stream position: size = (fileSizeHigh &lt;&lt; 32) |
	/// fileSizeLow.
	/// </summary>
	internal UInt32 fileSizeHigh;
	internal UInt32 fileSizeLow;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 520)]
	internal byte[] fileName;
}

/// <summary>
/// Begins with the same two fields as CLIPRDR_CAPABILITY_SET, so a general set can first be read
/// through that shorter shape to check its type and length.
/// </summary>
struct CLIPRDR_GENERAL_CAPABILITY_SET
{
	internal Int16 capabilitySetType;
	internal Int16 capabilitySetLength;
	internal UInt32 version;
	internal UInt32 generalFlags;
}

struct CLIPRDR_LOCK_CLIPBOARD_DATA
{
	internal CLIPRDR_HEADER common;
	internal UInt32 clipDataId;
}

struct CLIPRDR_MONITOR_READY
{
	internal CLIPRDR_HEADER common;
}

struct CLIPRDR_FORMAT_LIST_RESPONSE
{
	internal CLIPRDR_HEADER common;
}

struct CLIPRDR_TEMP_DIRECTORY
{
	internal CLIPRDR_HEADER common;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 520)]
	internal byte[] szTempDir;
}

struct CLIPRDR_UNLOCK_CLIPBOARD_DATA
{
	internal CLIPRDR_HEADER common;
	internal UInt32 clipDataId;
}

/// <summary>
/// Callback slots are plain IntPtr values in the order CliprdrFunctions numbers them; inserting or
/// reordering a field shifts every later slot and breaks that numbering.
/// </summary>
struct CliprdrClientContext
{
	internal IntPtr handle;
	internal IntPtr custom;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr ServerCapabilities;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr ClientCapabilities;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr MonitorReady;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr TempDirectory;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr ClientFormatList;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr ServerFormatList;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr ClientFormatListResponse;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr ServerFormatListResponse;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr ClientLockClipboardData;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr ServerLockClipboardData;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr ClientUnlockClipboardData;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr ServerUnlockClipboardData;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr ClientFormatDataRequest;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr ServerFormatDataRequest;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr ClientFormatDataResponse;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr ServerFormatDataResponse;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr ClientFileContentsRequest;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr ServerFileContentsRequest;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr ClientFileContentsResponse;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	internal IntPtr ServerFileContentsResponse;
	internal uint lastRequestedFormatId;
	internal IntPtr rdpcontext;
}

/// <summary>
/// Holds one 64-bit time value as two 32-bit halves, the low word declared first.
/// </summary>
struct FILETIME
{
	public UInt32 dwLowDateTime;
	public UInt32 dwHighDateTime;
}
