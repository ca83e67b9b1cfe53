/*
 * Transfer form of GoogleDriveAction that adds a transfer type, a name and a progress pair;
 * Progress and Size change only together, through UpdateProgress.
 */
namespace RemoteDesktopManager.GoogleDrive
{
    public class GoogleDriveTransferAction : GoogleDriveAction
    {
        public GoogleDriveTransferAction(string actionID, GoogleDriveActionType actionType, GoogleDriveTransferType transferType, string name) : base(actionID, actionType)
        {
            this.GoogleDriveTransferType = transferType;
            this.Name = name;
        }

        public GoogleDriveTransferType GoogleDriveTransferType { get; private set; }

        public string Name { get; private set; }

        public ulong Progress { get; private set; }

        public ulong Size { get; private set; }

        /// <summary>
        /// Overwrites both values in one call, without checking that progress stays within size.
        /// </summary>
        public void UpdateProgress(ulong progress, ulong size)
        {
            this.Progress = progress;
            this.Size = size;
        }
    }
}
