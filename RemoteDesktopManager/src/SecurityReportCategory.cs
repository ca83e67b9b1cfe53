namespace Daldevel.RemoteDesktopManager
{
    public enum SecurityReportCategory
    {
        ApplicationConfiguration,
        Client,
        DataSource,
        GeneralSecurity,
        RepositoryConfiguration,
        ServerConfiguration,
    }
}
