namespace Daldevel.RemoteDesktopManager
{
    public enum SearchItemSubConnectionMode
    {
        AnyMatch,
        ConnectionOnly,
        Exclude,
        IncludeSubConnections,
        SearchInMainConnectionAndIgnoreSubConnections,
    }
}
