using File = Google.Apis.Drive.v3.Data.File;

namespace RemoteDesktopManager.GoogleDrive
{
    public static class GoogleDriveFileHelper
    {
        public const string FolderMimeType = "application/vnd.google-apps.folder";

        public static bool IsFolder(File file)
        {
            return file?.MimeType == FolderMimeType;
        }
    }
}
