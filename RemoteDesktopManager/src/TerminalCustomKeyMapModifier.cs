namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalCustomKeyMapModifier
    {
        Default,
        Alt,
        Alt_Ctlr,
        Alt_Ctlr_Shift,
        Alt_Shift,
        Ctlr,
        Ctlr_Shift,
        Shift,
    }
}
