/*
 * Enumerations for Google Drive work: the action being run, whether a file operation moves or
 * copies, whether a result succeeded, and the transfer direction.
 */
namespace RemoteDesktopManager.GoogleDrive
{
    public enum GoogleDriveActionType
    {
        Transfer,

        List,

        Delete,

        Move,

        NewDir,

        Rename,

        Copy,
    }

    public enum GoogleDriveFileOperation
    {
        Move,

        Copy,
    }

    public enum GoogleDriveResultType
    {
        Success,

        Error,
    }

    public enum GoogleDriveTransferType
    {
        Download,

        Upload,
    }
}
