namespace Daldevel.RemoteDesktopManager
{
    public enum BackupCleanUpOptions
    {
        Backup,
        Cleanup,
        DeleteAll,
        EraseEntries,
        MoveToNextRange,
        UploadToCloud,
    }
}
