namespace Daldevel.RemoteDesktopManager
{
    public enum SSHEngine
    {
        Default,
    }
}
