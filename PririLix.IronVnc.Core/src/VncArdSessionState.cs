namespace PririLix.IronVnc.Core;

/// <summary>
/// Apple Remote Desktop session lifecycle event sent by the server.
/// </summary>
public enum VncArdSessionState
{
    /// <summary>
    /// Catch-all for server events not mapped to a named state. Other values follow in declaration
    /// order.
    /// </summary>
    Other,
    UserClosedConnection,
    DisplaysAsleep,
    DisplaysActive,
    Paused,
    Resumed,
    ControlAllowed,
    ObserveOnly,
    DeviceLocked,
    DeviceUnlocked,
    UserSessionChanged,
}
