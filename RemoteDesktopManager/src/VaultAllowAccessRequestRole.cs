namespace Daldevel.RemoteDesktopManager
{
    public enum VaultAllowAccessRequestRole
    {
        None,
        All,
        Collaborator,
        Everyone,
        Guest,
        Limited,
        Public,
        Reader,
        Session,
        Team,
        Unspecified,
        Viewer,
    }
}
