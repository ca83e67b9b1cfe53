namespace PririLix.ILo;

/// <summary>Why an established console session ended.</summary>
public enum ILoDisconnectReason
{
    /// <summary>DisconnectAsync or Dispose was called.</summary>
    UserRequested,

    /// <summary>A console channel closed or failed on its own.</summary>
    TransportClosed,

    /// <summary>The iLO is updating its firmware.</summary>
    FirmwareUpdate,

    /// <summary>The iLO ended the session on a licence violation.</summary>
    LicenseViolation,

    /// <summary>The iLO reset all console sessions.</summary>
    ServerReset,
}
