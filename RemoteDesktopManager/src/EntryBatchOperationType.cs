namespace Daldevel.RemoteDesktopManager
{
    public enum EntryBatchOperationType
    {
        Create,
        DELETE,
        Delete,
        Edit,
    }
}
