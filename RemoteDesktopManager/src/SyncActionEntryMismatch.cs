namespace Daldevel.RemoteDesktopManager
{
    public enum SyncActionEntryMismatch
    {
        None,
        Delete,
        Expire,
        ExpireConnection,
        MakeExpired,
        Move,
        MoveToSubfolder,
        MoveToSyncGroup,
        Nothing,
    }
}
