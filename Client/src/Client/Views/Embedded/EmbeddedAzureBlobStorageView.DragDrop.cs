using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Embedded
{
    /// <summary>
    /// The blob storage view's drop of local files and folders on its list (the other half of the partial class, written
    /// from its Setup and its folder upload): each file is uploaded into the container and folder the list shows, each
    /// folder with its contents.
    /// </summary>
    public partial class EmbeddedAzureBlobStorageView
    {
        private void OnDragDropCompleted(ItemTransferData itemData)
        {
            // Nothing is uploaded before a container is listed: at the account level there is none to upload to.
            if (!IsConnected || itemData?.Mode != TransferMode.Upload || string.IsNullOrWhiteSpace(currentListContainer))
            {
                return;
            }

            var bucket = currentListContainer;
            var destination = CurrentListPath ?? string.Empty;
            foreach (var item in itemData.SelectedData)
            {
                if (item == null || string.IsNullOrWhiteSpace(item.FullPath))
                {
                    continue;
                }

                if (item.IsDirectory)
                {
                    UploadDirectory(bucket, item.FullPath, destination);
                    continue;
                }

                var fileName = System.IO.Path.GetFileName(item.FullPath);
                transferCount++;
                var itemTransferProgress = AddProgress(new IntPtr(transferCount), fileName, System.IO.Path.GetDirectoryName(item.FullPath), GetFullPath(bucket, destination), (ulong)item.Size, false);
                System.Threading.Tasks.Task.Run(() =>
                {
                    if (AzureStorageManager.Upload(AccountInfo, bucket, item.FullPath, CombinePath(destination, fileName)))
                    {
                        TransferCompleted(itemTransferProgress);
                    }
                    else
                    {
                        TransferCanceled(itemTransferProgress);
                    }
                });
            }
        }
    }
}
