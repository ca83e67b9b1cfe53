namespace Daldevel.RemoteDesktopManager.Business
{
    public enum HostSourceMode
    {
        None,
        Undefined,
        All,
        Connection,
        ConnectionInfo,
        CurrentUser,
        Datasource,
        DBSources,
        Dynamic,
        Embedded,
        Entry,
        ExistingHost,
        Global,
        HostRepository,
        Inherit,
        Inheritance,
        Inherited,
        LoggedHost,
        PAMAccountSelector,
        RecordingVNC,
        Repository,
        Repository_QuickAccess,
        Select,
        Session,
        Stand_alone,
        Value,
        DataSource = Datasource,
    }
}
