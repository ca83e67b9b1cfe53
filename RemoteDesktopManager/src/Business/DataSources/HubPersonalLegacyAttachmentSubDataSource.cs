/*
 * Stores, reads and deletes connection attachments through the legacy personal hub manager,
 * scoping every call to the parent data source's ID. Private attachments are picked out by
 * comparing each item's PrivateSubType string with the enum member's name. Saves first stamp file
 * name, size and user names onto the item, and updates read the new file from disk before saving.
 * Hub API exceptions are caught and passed to the parent's handler, and the method then returns
 * null, an empty list or nothing.
 */
using System;
using System.Linq;
using System.IO;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubPersonalLegacyAttachmentSubDataSource : AttachmentSubDataSource
    {
        /// <summary>
        /// Yields null when Parent is not a HubPersonalConnectionDataSource, yet most methods read
        /// DataSource.ID or UserName directly, so they expect that parent.
        /// </summary>
        protected HubPersonalConnectionDataSource DataSource
        {
            get { return this.Parent as HubPersonalConnectionDataSource; }
        }

        public override bool IsAttachmentHistorySupported
        {
            get { return false; }
        }

        public override bool IsPrivateAttachmentSupported
        {
            get { return true; }
        }

        public override bool IsSupported { get { return true; } }

        /// <summary>
        /// A null item is ignored; the server call needs the owning connection's ID as well as the
        /// attachment's.
        /// </summary>
        public override void DeleteAttachment(AttachmentItem attachmentItem)
        {
            if (attachmentItem == null)
            {
                return;
            }

            try
            {
                DaldevelHubPersonalLegacyDataSourceManager.DeleteAttachment(DataSource.ID, attachmentItem.ConnectionID, attachmentItem.ID);
            }
            catch (Daldevel.HubPersonal.Clients.HubPersonalApiException e)
            {
                this.HandleApiException(e);
            }
        }

        public override AttachmentItem GetEmbeddedAttachment(string connectionID, PrivateAttachmentType privateSubType, bool offlineCacheSync = false)
        {
            // Nothing is mapped to an empty string so it matches items stored with no sub-type;
            // any other member is compared by its exact, case-sensitive enum name.
            var privateSubTypeAsString = Enum.GetName(typeof(PrivateAttachmentType), privateSubType);
            privateSubTypeAsString =
                privateSubType == PrivateAttachmentType.Nothing ?
                    string.Empty :
                    privateSubTypeAsString;

            // Guid.Parse throws a FormatException on a malformed ID; the connection must also be
            // known to the local engine before the server is asked.
            if (GetConnectionFromID(Guid.Parse(connectionID)) == null)
            {
                return null;
            }

            try
            {
                // Returns only the first private match, or null when none matches.
                return DaldevelHubPersonalLegacyDataSourceManager.GetConnectionAttachments(DataSource.ID, Guid.Parse(connectionID), false)
                    .FirstOrDefault(attachment => attachment.IsPrivate && attachment.PrivateSubType.Equals(privateSubTypeAsString));
            }
            catch (Daldevel.HubPersonal.Clients.HubPersonalApiException e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public override SortableBindingList<AttachmentItem> GetPrivateAttachments(Connection connection, PrivateAttachmentType privateSubType)
        {
            // A null connection gives null, whereas a failed API call gives an empty list.
            if (connection == null)
            {
                return null;
            }

            // As in GetEmbeddedAttachment, Nothing is turned into an empty string here, so it
            // matches items whose PrivateSubType is empty.
            var privateSubTypeAsString =
                privateSubType == PrivateAttachmentType.Nothing ?
                    string.Empty :
                    Enum.GetName(typeof(PrivateAttachmentType), privateSubType);

            try
            {
                return new SortableBindingList<AttachmentItem>(DaldevelHubPersonalLegacyDataSourceManager.GetConnectionAttachments(DataSource.ID, connection, false)
                    .Where(a => a.IsPrivate && a.PrivateSubType.Equals(privateSubTypeAsString)).ToList());
            }
            catch (Daldevel.HubPersonal.Clients.HubPersonalApiException e)
            {
                HandleApiException(e);
                return new SortableBindingList<AttachmentItem>();
            }
        }

        public override void SaveAttachment(AttachmentItem attachmentItem)
        {
            // The base implementation runs before the null check, so it also receives null items;
            // null data is sent, so only the item's details are saved.
            base.SaveAttachment(attachmentItem);

            if (attachmentItem == null)
            {
                return;
            }

            try
            {
                DaldevelHubPersonalLegacyDataSourceManager.SaveAttachment(DataSource.ID, attachmentItem, null);
            }
            catch (Daldevel.HubPersonal.Clients.HubPersonalApiException e)
            {
                this.HandleApiException(e);
            }
        }

        public override void SaveAttachment(AttachmentItem attachmentItem, byte[] data)
        {
            // The null check comes before the base call here, unlike the single-argument overload.
            if (attachmentItem == null)
            {
                return;
            }

            base.SaveAttachment(attachmentItem, data);

            // PrepareAttachmentItemToSave reads data.Length, so data must not be null.
            var attachmentToSave = this.PrepareAttachmentItemToSave(attachmentItem, attachmentItem.Filename, data);

            try
            {
                DaldevelHubPersonalLegacyDataSourceManager.SaveAttachment(DataSource.ID, attachmentToSave, data);
            }
            catch (Daldevel.HubPersonal.Clients.HubPersonalApiException e)
            {
                this.HandleApiException(e);
            }
        }

        public override void UpdateAttachment(AttachmentItem attachmentItem, string filename, byte[] nullableBytes, string attachmentPath)
        {
            // The file is read from attachmentPath, e.g. "C:\docs\a.pdf" saved as "a.pdf";
            // SaveAttachment then prepares the item again from its already shortened Filename, so
            // the name stays the same.
            var bytes = FileUtils.ReadAllBytes(attachmentPath);
            var attachmentToSave = this.PrepareAttachmentItemToSave(attachmentItem, filename, bytes);

            this.SaveAttachment(attachmentToSave, bytes);
        }

        protected override byte[] GetDocumentImpl(AttachmentItem attachmentItem, bool offlineCacheSync = false)
        {
            if (attachmentItem == null)
            {
                return null;
            }

            try
            {
                // The download is keyed by data source and attachment ID only, without the
                // connection ID.
                return DaldevelHubPersonalLegacyDataSourceManager.DownLoadAttachment(DataSource.ID, attachmentItem.ID);
            }
            catch (Daldevel.HubPersonal.Clients.HubPersonalApiException e)
            {
                HandleApiException(e);
                return null;
            }
        }

        private static Connection GetConnectionFromID(Guid connectionID)
        {
            return EngineCurrencyManager.DataSourceEngine.FindConnection(connectionID, null);
        }

        /// <summary>
        /// When the parent does not implement the handler interface, the exception is dropped and
        /// the caller only sees the fallback return value.
        /// </summary>
        private void HandleApiException(Daldevel.HubPersonal.Clients.HubPersonalApiException e)
        {
            if (this.Parent is IHubPersonalLegacyApiExceptionHandler parent)
            {
                parent.HandleApiException(e);
            }
        }

        /// <summary>
        /// Changes and returns the same instance rather than a copy.
        /// </summary>
        private AttachmentItem PrepareAttachmentItemToSave(AttachmentItem attachmentItem, string fileName, byte[] data, bool setName = true)
        {
            if (setName)
            {
                attachmentItem.Filename = Path.GetFileName(fileName);
            }

            attachmentItem.Size = data.Length;

            // CreatedBy is only filled when empty, so the first creator is kept on later saves,
            // while both modified-by fields are always overwritten with the current user.
            if (string.IsNullOrEmpty(attachmentItem.CreatedBy))
            {
                attachmentItem.CreatedBy = this.DataSource.UserName;
            }

            attachmentItem.ModifiedUsername = this.DataSource.UserName;
            attachmentItem.ModifiedLoggedUsername = this.DataSource.UserName;
            return attachmentItem;
        }
    }
}
