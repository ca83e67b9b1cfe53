namespace Daldevel.RemoteDesktopManager
{
    public enum SqlServerDataSourceType
    {
        Default,
        Azure,
        Azure_IaaS,
        SqlAzure,
        SQLServer,
        Standard,
        UnsupportedOnX86,
    }
}
