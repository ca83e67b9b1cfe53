namespace Daldevel.RemoteDesktopManager
{
    public enum TelnetCursorKeyMode
    {
        Default,
        Application,
        Normal,
        Off,
        TerminalDecides,
    }
}
