namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The flags of a keyboard INPUT (KEYBDINPUT.Flags), as the Win32 SendInput structure defines them.
    /// </summary>
    public static class KeyEventFlags
    {
        public const uint KEYEVENTF_KEYUP = 0x0002;
        public const uint KEYEVENTF_UNICODE = 0x0004;
    }
}
