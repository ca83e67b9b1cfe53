namespace Daldevel.RemoteDesktopManager
{
    public enum CacheName
    {
        Appearance,
        BusinessUnit,
        BusinessUnits,
        ConnectionHistory,
        Connections,
        Datasource,
        DataSourceSettings,
        Global,
        GlobalVaultCache,
        Repositories,
        Repository,
        Security,
        UserAccount,
    }
}
