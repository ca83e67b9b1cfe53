/*
 * Tracks one Google Drive operation. Its ID and type are fixed at construction, while the
 * cancellation source, the returned file list and the outcome are attached later. Result can only
 * be set through SetResult.
 */
using System.Threading;
using Google.Apis.Drive.v3.Data;
using File = Google.Apis.Drive.v3.Data.File;

namespace RemoteDesktopManager.GoogleDrive
{
    public class GoogleDriveAction
    {
        public readonly GoogleDriveActionType GoogleDriveActiontype;
        public readonly string ActionID;

        public GoogleDriveAction(string actionID, GoogleDriveActionType actionType)
        {
            this.GoogleDriveActiontype = actionType;
            this.ActionID = actionID;
        }

        public CancellationTokenSource CancellationTokenSource { get; set; }

        public File[] List { get; set; }

        public GoogleDriveResult Result { get; private set; }

        public void SetResult(GoogleDriveResult result)
        {
            this.Result = result;
        }
    }
}
