namespace Daldevel.RemoteDesktopManager
{
    public enum TelnetFunctionKeysMode
    {
        Default,
        CommonExtended,
        Esc,
        Linux,
        Sco,
        Standard,
        Vt220,
        VtXterm,
        Xterm,
        Xterm_r6,
    }
}
