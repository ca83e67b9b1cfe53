namespace Daldevel.RemoteDesktopManager
{
    public enum TemporaryAccessMode
    {
        None,
        Default,
        Disabled,
        Forbidden,
        Inherit,
        NoTempAccess,
        NotSet,
        RetrieveCredentials,
        Revoked,
        RootConnection,
    }
}
