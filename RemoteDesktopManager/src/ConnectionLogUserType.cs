namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionLogUserType
    {
        CurrentDataSourceUser,
        RDM,
        VaultUser,
        WindowsUser,
        WindowsUser_and_VaultUser,
    }
}
