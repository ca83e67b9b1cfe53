namespace Daldevel.RemoteDesktopManager
{
    public enum SynchronizeDocumentToOfflineMode
    {
        None,
        Default,
        Attachment,
        ByName,
        Disabled,
        Enabled,
        Force,
        Inherit,
        Manual,
        Parent,
    }
}
