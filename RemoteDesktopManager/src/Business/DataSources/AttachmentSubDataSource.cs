/*
 * Defines the base attachment store that concrete data sources override: every capability flag
 * reports false, the query methods return null or an empty list, and the delete and update methods
 * do nothing. Document reads go through non-virtual wrappers that fetch bytes from a protected
 * virtual Impl method and pass them to MalwareHelper.IsMalware, returning null when it reports a
 * match. Saving from a path reads the file, shortens its name and hands the bytes to the virtual
 * byte-array overload. The protected encrypt and decrypt helpers share one fixed key and use the
 * upper-cased attachment ID as salt.
 */
using Daldevel.Utils;
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

 public partial class AttachmentSubDataSource : SubDataSource
    {
        // Properties
        public virtual bool IsAttachmentHistorySupported => false;

        public virtual bool IsPrivateAttachmentSupported => false;

        /// <summary>
        /// Nothing in this class checks these flags before running a method, so they only report
        /// support to callers.
        /// </summary>
        public virtual bool IsSupported => false;

        public virtual bool IsUpdateSupported => false;

        // Methods
        public virtual void DeleteAllAttachmentHistory(Guid connectionID, 
          Guid attachmentID)
        {
        }

        public virtual void DeleteAttachment(AttachmentItem attachmentItem)
        {
        }

        public virtual void DeleteAttachmentHistory(int historyID)
        {
        }

        public virtual void DeleteAttachments(Connection connection, 
          object transaction)
        {
        }

        public virtual void DoAfterSessionResurrected(Guid[] toArray)
        {
        }

        public virtual SortableBindingList<AttachmentItem> 
          GetAllAttachmentsForExport(Guid[] connectionsIds, 
          bool includeSharedAttachments, bool includePrivateAttachments)
        {
            // Returns null rather than an empty list, unlike GetAttachments, so callers of the
            // base export must handle null.
            return (SortableBindingList<AttachmentItem>) null;
        }

        public virtual AttachmentItem[] GetAllAttachmentsFromVault()
        {
            return (AttachmentItem[]) null;
        }

        public virtual SortableBindingList<AttachmentItem> 
          GetAllDocumentationAttachmentsInVaultRespectingSizeConstraint(
          string repositoryID,  int sizeInMB)
        {
            // The arguments are ignored and an empty list is returned.
            return new SortableBindingList<AttachmentItem>();
        }

        public virtual SortableBindingList<AttachmentItem> GetAttachmentHistory(
          Connection connection, string attachmentId)
        {
            return (SortableBindingList<AttachmentItem>) null;
        }

        public virtual SortableBindingList<AttachmentHistoryEntity> 
          GetAttachmentHistory(Guid connectionID, Guid attachmentID)
        {
            return (SortableBindingList<AttachmentHistoryEntity>) null;
        }

        public virtual SortableBindingList<AttachmentItem> GetAttachments(
          Connection connection)
        {
            return new SortableBindingList<AttachmentItem>();
        }

        public virtual SortableBindingList<AttachmentHistoryEntity> 
          GetAttachmentsHistoryDeleted(
          Guid connectionID)
        {
            return new SortableBindingList<AttachmentHistoryEntity>();
        }

        public virtual AttachmentItem GetAttachmentWithDataByID(
          string attachmentID)
        {
            return (AttachmentItem) null;
        }

        /// <summary>
        /// Non-virtual, so the bytes always pass the malware check and overriding
        /// GetDeletedDocumentImpl only changes where they come from. attachmentItem must not be
        /// null here, since its Filename is read without the ?. used in GetDocument.
        /// </summary>
        public byte[] GetDeletedDocument(AttachmentItem attachmentItem)
        {
            byte[] deletedDocumentImpl = this.GetDeletedDocumentImpl(attachmentItem);
            return !MalwareHelper.IsMalware(deletedDocumentImpl, attachmentItem.Filename) ? deletedDocumentImpl : (byte[]) null;
        }

        public byte[] GetDocument(AttachmentItem attachmentItem, 
          bool offlineCacheSync = false)
        {
            byte[] documentImpl = this.GetDocumentImpl(attachmentItem, offlineCacheSync);
            // A null attachmentItem passes a null file name to the malware check instead of
            // throwing.
            return !MalwareHelper.IsMalware(documentImpl, attachmentItem?.Filename) ? documentImpl : (byte[]) null;
        }

        public byte[] GetDocument(int? attachmentHistoryID)
        {
            byte[] documentImpl = this.GetDocumentImpl(attachmentHistoryID);
            // There is no file name for a history entry, so the history ID as text is passed to
            // the check in its place.
            return !MalwareHelper.IsMalware(documentImpl, attachmentHistoryID.ToString()) ? documentImpl : (byte[]) null;
        }

        public virtual AttachmentItem GetEmbeddedAttachment(string connectionID,
          PrivateAttachmentType privateSubType, bool offlineCacheSync = false)
        {
            return (AttachmentItem) null;
        }

        public virtual AttachmentItem GetLastPrivateAttachment(Connection connection,
          string privateSubType)
        {
            return (AttachmentItem) null;
        }

        public virtual SortableBindingList<AttachmentItem> GetPrivateAttachments(
          Connection connection, 
          PrivateAttachmentType privateSubType)
        {
            return new SortableBindingList<AttachmentItem>();
        }

        public virtual void SaveAttachment(AttachmentItem attachmentItem)
        {
            if (attachmentItem == null)
                return;
            // A null item is ignored; otherwise the data is cleared to an empty array and nothing
            // is stored.
            attachmentItem.AttachmentData = Array.Empty<byte>();
        }

        /// <summary>
        /// Non-virtual. A missing file is not an error: data stays empty and size stays 0. For a
        /// 2048-byte file, size becomes 2048 and the same bytes reach the virtual byte-array
        /// overload through its data parameter, not through AttachmentData.
        /// </summary>
        public void SaveAttachment(AttachmentItem attachmentItem, 
          string attachmentPath, out long size)
        {
            size = 0L;
            var data = Array.Empty<byte>();
            if (System.IO.File.Exists(attachmentPath))
                data = FileUtils.ReadAllBytes(attachmentPath);
            // Filename comes from the full path after FileManager.ReduceFileNameToSizeX with 150
            // as its second argument.
            attachmentItem.Filename = FileManager.ReduceFileNameToSizeX(attachmentPath, 150);
            size = data.Length;
            attachmentItem.AttachmentData = Array.Empty<byte>();
            SaveAttachment(attachmentItem, data);
        }

        public virtual void SaveAttachment(AttachmentItem attachmentItem, 
          byte[] data)
        {
            if (attachmentItem == null)
                return;
            // Sets the data to null, unlike the single-argument overload, which sets an empty
            // array.
            attachmentItem.AttachmentData = null;
        }

        public virtual void UpdateAttachment(AttachmentItem attachmentItem, 
          string filename, byte[] nullableBytes, string attachmentPath)
        {
        }

        protected virtual byte[] DecryptAttachment(AttachmentItem attachmentItem,
          byte[] bytes)
        {
            try
            {
                // The salt is the upper-cased IDString, the same as in EncryptAttachment, so IDs
                // that differ only in letter case decrypt alike.
                return Managers.EncryptionManager.DecryptWithSalt(bytes, AttachmentSubDataSource.Key(), attachmentItem.IDString.ToUpper());
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                LogManager.LogDebug((Exception) ex, false, true);
                // When decryption throws a CryptographicException, the error is logged and the
                // input bytes come back unchanged; other exception types propagate.
                return bytes;
            }
        }

        protected virtual byte[] EncryptAttachment(AttachmentItem attachmentItem,
          byte[] bytes)
        {
            // Must keep the same key and salt as DecryptAttachment, or the result will not
            // round-trip.
            return Managers.EncryptionManager.EncryptWithSalt(bytes, AttachmentSubDataSource.Key(), attachmentItem.IDString.ToUpper());
        }

        protected virtual byte[] GetDeletedDocumentImpl(AttachmentItem attachmentItem)
        {
            return (byte[]) null;
        }

        /// <summary>
        /// Subclasses override these Impl methods to supply bytes; the base returns null to the
        /// public GetDocument wrappers.
        /// </summary>
        protected virtual byte[] GetDocumentImpl(AttachmentItem attachmentItem, 
          bool offlineCacheSync = false)
        {
            return (byte[]) null;
        }

        protected virtual byte[] GetDocumentImpl(int? attachmentHistoryID)
        {
            return (byte[]) null;
        }

        /// <summary>
        /// Shared by both encrypt and decrypt; changing it stops data encrypted with the old key
        /// from decrypting.
        /// </summary>
        private static string Key()
        {
            return "{ATTACHMENT-ENCRYPTION-KEY-PLACEHOLDER}";
        }
    }
