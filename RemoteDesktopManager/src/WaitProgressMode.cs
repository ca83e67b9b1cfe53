namespace Daldevel.RemoteDesktopManager
{
    public enum WaitProgressMode
    {
        Busy,
        Full,
        MarQuee,
        Statusbar,
        Subtitle,
        TextOnly,
        WaitingBackground,
    }
}
