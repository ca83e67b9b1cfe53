/*
 * Pairs a Drive file with the operation to apply to it.
 */
using Google.Apis.Drive.v3.Data;
using File = Google.Apis.Drive.v3.Data.File;

namespace RemoteDesktopManager.GoogleDrive
{
    public class GoogleDriveFileAction
    {
        public File File { get; set; }

        public GoogleDriveFileOperation Operation { get; set; }
    }
}
