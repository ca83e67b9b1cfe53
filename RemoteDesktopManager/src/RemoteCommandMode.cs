namespace Daldevel.RemoteDesktopManager
{
    public enum RemoteCommandMode
    {
        Default,
    }
}
