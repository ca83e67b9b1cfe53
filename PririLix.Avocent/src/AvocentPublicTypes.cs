namespace PririLix.Avocent;

/// <summary>
/// The device's share decision presented to a requesting user while another user is active.
/// </summary>
public enum AvocentShareDecision
{
    /// <summary>The device countdown expired without a user response.</summary>
    Timeout = 0,

    /// <summary>The active user rejected sharing.</summary>
    Reject = 1,

    /// <summary>The requester may take read-write control immediately.</summary>
    FullAccess = 2,

    /// <summary>The requester may watch as a view-only user.</summary>
    ViewOnly = 3,
}

/// <summary>
/// A device-reported reason for stopping Avocent video playback.
/// </summary>
public enum AvocentVideoStopReason : byte
{
    /// <summary>The target video system is still calibrating.</summary>
    Calibrating = 0,

    /// <summary>The target has no video signal.</summary>
    NoSignal = 1,

    /// <summary>The target video mode is outside the device's supported range.</summary>
    OutOfRange = 2,

    /// <summary>The session lacks permission to view video.</summary>
    NoPermission = 3,

    /// <summary>The device blocked video playback for other device-specific reasons.</summary>
    Blocked = 4,
}

/// <summary>
/// Additional device-reported detail for an Avocent video-stop reason.
/// </summary>
public enum AvocentVideoStopDetail : byte
{
    /// <summary>The target display mode exceeds the device's supported resolution.</summary>
    UnsupportedResolution = 1,

    /// <summary>The device could not capture target video.</summary>
    CaptureFailure = 2,
}

/// <summary>
/// Keyboard lock LED bits reported by Avocent.
/// </summary>
[Flags]
public enum AvocentKeyboardLedState : byte
{
    /// <summary>No keyboard lock LEDs are lit.</summary>
    None = 0,

    /// <summary>The Scroll Lock LED is lit.</summary>
    ScrollLock = 1 << 0,

    /// <summary>The Num Lock LED is lit.</summary>
    NumLock = 1 << 1,

    /// <summary>The Caps Lock LED is lit.</summary>
    CapsLock = 1 << 2,

    /// <summary>The Compose LED is lit.</summary>
    Compose = 1 << 3,

    /// <summary>The Kana LED is lit.</summary>
    Kana = 1 << 4,
}

/// <summary>
/// Disconnect reason codes reported by Avocent devices.
/// </summary>
public enum AvocentDisconnectReason : byte
{
    /// <summary>A device administrator disconnected the user.</summary>
    Admin = 0,

    /// <summary>The user session timed out.</summary>
    Timeout = 1,

    /// <summary>The browser side of a tunneled session disconnected.</summary>
    WebSocket = 2,

    /// <summary>The device rebooted.</summary>
    Reboot = 3,

    /// <summary>The device received a firmware upgrade.</summary>
    Upgrade = 4,

    /// <summary>Another session requested exclusive access.</summary>
    Exclusive = 5,

    /// <summary>Sharing was disconnected.</summary>
    Unshare = 6,

    /// <summary>This session was preempted by another session.</summary>
    Preempt = 7,

    /// <summary>The device reported an unknown disconnect reason.</summary>
    Unknown = 8,

    /// <summary>The session was locked.</summary>
    Lock = 9,

    /// <summary>The device reported that memory was exhausted.</summary>
    OutOfMemory = 10,

    /// <summary>The device reported excessive video pause behavior.</summary>
    ExcessiveVideoPause = 11,
}
