namespace Daldevel.RemoteDesktopManager
{
    public enum SynchronizeDocumentationToOfflineMode
    {
        None,
        Default,
        ByName,
        Connection,
        Disabled,
        Enabled,
        Force,
        Inherit,
        Manual,
        Never,
        NotSynchronized,
        OnlyCurrentEntry,
        Parent,
    }
}
