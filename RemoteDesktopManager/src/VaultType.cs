namespace Daldevel.RemoteDesktopManager
{
    public enum VaultType
    {
        Backup,
        Cloud,
        Gateway,
        Local,
        Personal,
        ROBO,
        Shared,
        Sharing,
        Team,
    }
}
