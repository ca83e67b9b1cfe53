namespace Daldevel.RemoteDesktopManager
{
    public enum SmartFolderSearchMode
    {
        Default,
        Normal,
        ServerSide,
    }
}
