namespace Daldevel.NativeSessions;

/// <summary>
/// Keyboard scan codes (set 1) of the keys the GTK RDP session types itself.
/// </summary>
public enum ScanCode : uint
{
    RETURN = 0x1C
}

/// <summary>
/// Scan codes of the shortcut keys; LEFT_WINDOWS and DELETE are sent with the extended flag.
/// </summary>
public enum ExtendedScanCode : uint
{
    KEY_R = 0x13,
    LEFT_CONTROL = 0x1D,
    KEY_A = 0x1E,
    KEY_C = 0x2E,
    LEFT_ALT = 0x38,
    DELETE = 0x53,
    LEFT_WINDOWS = 0x5B
}
