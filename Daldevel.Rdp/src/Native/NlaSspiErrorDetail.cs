namespace Daldevel.Rdp.Native;

/// <summary>
/// The SSPI status behind a failed network level authentication.
/// </summary>
public class NlaSspiErrorDetail
{
    public NlaSspiErrorDetail(SecurityStatus status)
    {
        Status = status;
    }

    public SecurityStatus Status { get; }

    /// <summary>
    /// The engine's text for the status, read when asked.
    /// </summary>
    public string Description => NativeRdp.GetSecurityStatusString(Status);
}
