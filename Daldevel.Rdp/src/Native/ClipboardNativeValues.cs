namespace Daldevel.Rdp.Native;

/// <summary>
/// File descriptor flags: which fields of a CLIPRDR_FILEDESCRIPTOR hold a value.
/// </summary>
[Flags]
internal enum FD_FLAGS : uint
{
    FD_ATTRIBUTES = NativeRdp.Ffi.FD_ATTRIBUTES,
    FD_WRITESTIME = NativeRdp.Ffi.FD_WRITESTIME,
    FD_FILESIZE = NativeRdp.Ffi.FD_FILESIZE,
    FD_SHOWPROGRESSUI = NativeRdp.Ffi.FD_SHOWPROGRESSUI,
}

/// <summary>
/// Bitmap compression values of a BITMAPINFOHEADER.
/// </summary>
internal enum BmpCompression : uint
{
    BI_BITFIELDS = NativeRdp.Ffi.BI_BITFIELDS,
    BI_ALPHABITFIELDS = 6,
}

internal static class CliprdrConstants
{
    /// <summary>
    /// Bytes of a file descriptor's name: 260 UTF-16 characters.
    /// </summary>
    public const int CB_FILENAMEW_LENGTH = 520;
}
