namespace Daldevel.Rdp.Native;

/// <summary>
/// The standard clipboard format ids; None is no format.
/// </summary>
public enum CliprdrFormatID : uint
{
    None = NativeRdp.Ffi.CF_RAW,
    CF_TEXT = NativeRdp.Ffi.CF_TEXT,
    CF_DIB = NativeRdp.Ffi.CF_DIB,
    CF_UNICODETEXT = NativeRdp.Ffi.CF_UNICODETEXT,
    CF_DIBV5 = NativeRdp.Ffi.CF_DIBV5,
    CF_MAX = NativeRdp.Ffi.CF_MAX,
}
