namespace Daldevel.NativeSessions;

/// <summary>
/// The RDP input event flags the GTK RDP session sends (keyboard, toggle-key sync and pointer events).
/// </summary>
public static class RDPConstants
{
    public const int KBD_FLAGS_EXTENDED = 256;
    public const int KBD_FLAGS_DOWN = 16384;
    public const int KBD_FLAGS_RELEASE = 32768;

    public const int KBD_SYNC_SCROLL_LOCK = 1;
    public const int KBD_SYNC_NUM_LOCK = 2;
    public const int KBD_SYNC_CAPS_LOCK = 4;

    public const int PTRFLAGS_DOWN = 32768;
    public const int PTRFLAGS_MOVE = 2048;
    public const int PTRFLAGS_LBUTTON = 4096;
    public const int PTRFLAGS_RBUTTON = 8192;
    public const int PTRFLAGS_MBUTTON = 16384;
    public const int PTRFLAGS_WHEEL = 512;
    public const int PTRFLAGS_WHEEL_NEGATIVE = 256;

    public const int PTR_XFLAGS_DOWN = 32768;
    public const int PTR_XFLAGS_BUTTON1 = 1;
    public const int PTR_XFLAGS_BUTTON2 = 2;
}
