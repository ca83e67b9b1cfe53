namespace Daldevel.RemoteDesktopManager
{
    public enum ReportCategory
    {
        None,
        Activity,
        Administration,
        Administrator,
        All,
        ConnectionAndCredential,
        Database,
        Expired,
        Export,
        Generic,
        Help,
        Replay,
        Security,
        Status,
        Users,
    }
}
