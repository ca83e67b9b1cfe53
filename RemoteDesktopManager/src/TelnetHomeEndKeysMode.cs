namespace Daldevel.RemoteDesktopManager
{
    public enum TelnetHomeEndKeysMode
    {
        Default,
        Normal,
        RXVT,
        Standard,
        TerminalDecides,
        Rxvt = RXVT,
    }
}
