namespace Daldevel.RemoteDesktopManager
{
    public enum UserHasAccessMode
    {
        FullAccess,
        Launcher,
        Normal,
        RDM,
        RunningExecutableLocally,
        Web,
        WebLogin,
    }
}
