/*
 * Stores and reads inventory snapshots as private attachments of a connection. GetLastInventory
 * builds on GetHistory and repeats its guard, and SaveHistory writes the entries that GetHistory
 * later returns.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class InventoryHistoryManager
    {
        public static SortableBindingList<AttachmentItem> GetHistory(Connection connection)
        {
            // Any failed check gives an empty list rather than null.
            if (connection == null || !ConnectionManager.IsReadyOrOffline() || !ConnectionManager.DataSource.Attachment.IsPrivateAttachmentSupported || !AttachmentManager.CanView(connection))
            {
                return new SortableBindingList<AttachmentItem>();
            }

            try
            {
                return ConnectionManager.DataSource.Attachment.GetPrivateAttachments(connection, PrivateAttachmentType.Inventory);
            }
            catch (Exception exception)
            {
                // Data source errors are logged and swallowed, so the caller gets an empty list.
                LogManager.LogDebug(exception, false, true);
            }

            return new SortableBindingList<AttachmentItem>();
        }

        public static AttachmentItem GetLastInventory(Connection connection)
        {
            if (connection == null || !ConnectionManager.IsReadyOrOffline() || !ConnectionManager.DataSource.Attachment.IsPrivateAttachmentSupported || !AttachmentManager.CanView(connection))
            {
                return null;
            }

            // Ascending order plus LastOrDefault picks the newest snapshot. OrderBy is stable, so
            // with equal dates the later-listed item wins.
            var result = GetHistory(connection).OrderBy(x => x.CreationDate).LastOrDefault();
            if (result == null)
            {
                // Null means the checks failed, while an empty item means no snapshot exists yet.
                return new AttachmentItem();
            }

            return result;
        }

        public static void SaveHistory(Connection connection, InventorySystemInformation systemInformation)
        {
            AttachmentItem attachment = new AttachmentItem();
            attachment.ConnectionID = connection.ID;
            attachment.IsPrivate = true;
            // The private flag and the Inventory subtype let GetHistory find this entry again.
            attachment.PrivateSubType = PrivateAttachmentType.Inventory.ToString();
            ConnectionManager.DataSource.Attachment.SaveAttachment(attachment, SerializationManager.SaveObjectToBytes(systemInformation));
        }
    }
}
