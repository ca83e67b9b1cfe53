/*
 * Keeps a connection's inventory snapshots as private attachments of the Inventory subtype in the
 * current data source, serializing each snapshot into the attachment's bytes.
 */
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class InventoryHistoryManager
    {
        public static SortableBindingList<AttachmentItem> GetHistory(Connection connection)
        {
            // When offline, when the data source has no attachment support or when the user may
            // not view the connection's attachments, callers get an empty list rather than null.
            if (OfflineManager.IsOffline || !ConnectionManager.DataSource.Attachment.IsSupported || !AttachmentManager.CanView(connection))
                return new SortableBindingList<AttachmentItem>();

            return ConnectionManager.DataSource.Attachment.GetPrivateAttachments(connection, PrivateAttachmentType.Inventory);
        }

        public static AttachmentItem GetLastInventory(Connection connection)
        {
            if (OfflineManager.IsOffline || !ConnectionManager.DataSource.Attachment.IsSupported || !AttachmentManager.CanView(connection))
                return new AttachmentItem();

            // The newest snapshot is the last one after sorting by CreationDateTime ascending;
            // with none, an empty AttachmentItem is returned instead of null.
            var lastOrDefault = ConnectionManager.DataSource.Attachment.GetPrivateAttachments(connection, PrivateAttachmentType.Inventory).OrderBy(a => a.CreationDateTime).LastOrDefault();
            return lastOrDefault ?? new AttachmentItem();
        }

        public static void SaveHistory(Connection connection, InventorySystemInformation systemInformation)
        {
            var attachmentItem = new AttachmentItem
            {
                ConnectionID = connection.ID,
                IsPrivate = true,
                PrivateSubType = PrivateAttachmentType.Inventory.ToString()
            };

            // Unlike the readers, no offline, support or permission check is made before saving.
            ConnectionManager.DataSource.Attachment.SaveAttachment(attachmentItem, null, SerializationManager.SaveObjectToBytes(systemInformation));
        }

        public static void DeleteHistory(AttachmentItem attachmentItem)
        {
            ConnectionManager.DataSource.Attachment.DeleteAttachment(attachmentItem);
        }
    }
}
