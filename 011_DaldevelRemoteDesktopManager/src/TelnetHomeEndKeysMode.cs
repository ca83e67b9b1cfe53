namespace Daldevel.RemoteDesktopManager
{
    public enum TelnetHomeEndKeysMode
    {
        Default,
        Normal,
        Rxvt,
        RXVT,
        Standard,
        TerminalDecides,
    }
}
