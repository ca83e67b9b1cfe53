using Daldevel.Rdp.Native;

namespace Daldevel.Rdp;

/// <summary>
/// The error the engine reports for a connection, with the SSPI failure behind it when NLA failed.
/// </summary>
public class RdpError
{
    public RdpError(uint code, NlaSspiErrorDetail detail)
    {
        Code = code;
        Detail = detail;
    }

    public uint Code { get; }

    public NlaSspiErrorDetail Detail { get; }

    /// <summary>
    /// The connect error the code stands for, or NONE when the code is of another class.
    /// </summary>
    public NativeRdp.ConnectErrors ConnectError => ErrorInfo.FromErrorCode(Code).Class == NativeRdp.ErrorClass.Connect
        ? ErrorInfo.GetConnectError((int)Code)
        : NativeRdp.ConnectErrors.NONE;

    /// <summary>
    /// The engine's text for the code, read when asked.
    /// </summary>
    public string Description => NativeRdp.Ffi.GetLastErrorString(Code).FromCString();
}
