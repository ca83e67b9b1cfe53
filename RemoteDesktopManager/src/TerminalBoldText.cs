namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalBoldText
    {
        None,
        Default,
        AsStylesControl,
        DisplayedInWhite,
        TriggersBrightColor,
    }
}
