using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Attachments of a Hub vault's entries. Each file is encrypted with its own key, which the Hub keeps
    /// encrypted with the hub key; the manager does both layers. Failures go to the data source's handler.
    /// </summary>
    public class HubAttachmentSubDataSource : AttachmentSubDataSource
    {
        private Guid RepositoryID => Parent.RepositoryID.ToGuid();

        public override bool IsPrivateAttachmentSupported => true;

        public override bool IsSupported => true;

        public override bool IsUpdateSupported => true;

        public override void DeleteAttachment(AttachmentItem attachmentItem)
        {
            if (attachmentItem == null)
                return;

            try
            {
                DaldevelHubDataSourceManager.DeleteAttachment(Parent.ID, RepositoryID, attachmentItem.ConnectionID, attachmentItem.ID);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        public override AttachmentItem[] GetAllAttachmentsFromVault()
        {
            try
            {
                return DaldevelHubDataSourceManager.GetAllAttachmentsItemsFromVault(Parent.ID, RepositoryID);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return Array.Empty<AttachmentItem>();
            }
        }

        public override SortableBindingList<AttachmentItem> GetAttachments(Connection connection)
        {
            if (connection == null)
                return new SortableBindingList<AttachmentItem>();

            try
            {
                return new SortableBindingList<AttachmentItem>(DaldevelHubDataSourceManager.GetAttachments(Parent.ID, RepositoryID, connection.ID).Where(a => !a.IsPrivate).ToList());
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return new SortableBindingList<AttachmentItem>();
            }
        }

        /// <summary>Private attachments of one sub type; Nothing matches those with no sub type.</summary>
        public override SortableBindingList<AttachmentItem> GetPrivateAttachments(Connection connection, PrivateAttachmentType privateSubType)
        {
            if (connection == null)
                return new SortableBindingList<AttachmentItem>();

            var subType = privateSubType == PrivateAttachmentType.Nothing ? string.Empty : privateSubType.ToString();
            try
            {
                return new SortableBindingList<AttachmentItem>(DaldevelHubDataSourceManager.GetAttachments(Parent.ID, RepositoryID, connection.ID)
                    .Where(a => a.IsPrivate && (a.PrivateSubType ?? string.Empty) == subType).ToList());
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return new SortableBindingList<AttachmentItem>();
            }
        }

        public override AttachmentItem GetEmbeddedAttachment(string connectionID, PrivateAttachmentType privateSubType, bool offlineCacheSync = false)
        {
            var connection = GetConnectionFromID(Guid.Parse(connectionID));
            return connection == null ? null : GetPrivateAttachments(connection, privateSubType).LastOrDefault();
        }

        public override void SaveAttachment(AttachmentItem attachmentItem)
        {
            if (attachmentItem == null)
                return;

            try
            {
                DaldevelHubDataSourceManager.SaveAttachment(RepositoryID, attachmentItem, attachmentItem.AttachmentData, DaldevelHubDataSourceManager.GetHubKey(Parent.ID), DaldevelHubDataSourceManager.GetClient(Parent.ID));
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            base.SaveAttachment(attachmentItem);
        }

        protected override byte[] GetDocumentImpl(AttachmentItem attachmentItem, bool offlineCacheSync = false)
        {
            if (attachmentItem == null)
                return null;

            try
            {
                return DaldevelHubDataSourceManager.GetAttachmentContent(Parent.ID, RepositoryID, attachmentItem.ConnectionID, attachmentItem.ID);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return null;
            }
        }

        private void HandleException(Exception ex)
        {
            if (Parent is IHubExceptionHandler handler)
                handler.HandleException(ex);
            else
                throw ex;
        }
    }
}
