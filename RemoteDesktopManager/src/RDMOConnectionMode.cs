namespace Daldevel.RemoteDesktopManager
{
    public enum RDMOConnectionMode
    {
        Application,
        Interactive,
        SqlOrDiskCached,
    }
}
