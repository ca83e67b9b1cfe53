/*
 * Implements attachment storage for a connection data source by passing each operation to the
 * Client of its parent, reached through the DataSource property. Lookups parse ID strings as Guids
 * and copy the arrays the client returns into SortableBindingList instances. Saving with content
 * takes two steps: the attachment metadata is saved first, and only a Success result starts the
 * byte upload. Uploads and downloads run inside cancellable UI wait dialogs. Each dialog's cancel
 * action signals a CancellationTokenSource whose token the client call receives, and errors are
 * logged silently inside the work delegate.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using System.IO;
using Daldevel.RemoteDesktopManager.Properties;
using System.Threading;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMSAttachmentSubDataSource : AttachmentSubDataSource
    {

        public override bool IsPrivateAttachmentSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsSupported => true;

        /// <summary>
        /// The as cast yields null when Parent is not an RDMSConnectionDataSource, and every client
        /// call below dereferences this property without a check.
        /// </summary>
        protected RDMSConnectionDataSource DataSource => Parent as RDMSConnectionDataSource;

        public override void DeleteAttachment(AttachmentItem attachmentItem)
        {
            if (attachmentItem == null)
            {
                return;
            }

            DataSource.Client.DeleteAttachment(attachmentItem);
        }

        public override void DeleteAttachments(Connection connection, object transaction)
        {
        }

        public override SortableBindingList<AttachmentItem> GetAllDocumentationAttachmentsInVaultRespectingSizeConstraint(string repositoryID, int sizeInMB)
        {
            Guid id;
            
            // A repository ID that is not a Guid returns null, while a valid ID with no matching
            // attachments returns an empty list, so callers must handle both.
            if (!Guid.TryParse(repositoryID, out id))
            {
                return null;
            }

            var retVal = new SortableBindingList<AttachmentItem>();
            AttachmentItem[] attachments;
            
            attachments = DataSource.Client.GetAttachmentsInVaultRespectingSizeConstraint(id, sizeInMB);

            if ((attachments == null) || (attachments.Length == 0))
            {
                return retVal;
            }

            retVal.AddRange(attachments);
            return retVal;
        }

        public override SortableBindingList<AttachmentItem> GetAttachments(Connection connection)
        {
            // A null connection, or a role that cannot view attachments for it, gives an empty
            // list rather than null, and the client is not called.
            if (connection == null || !EngineCurrencyManager.EngineOrDefault(connection).Role.CanViewAttachment(connection))
            {
                return new SortableBindingList<AttachmentItem>();
            }

            var attachments = DataSource.Client.GetAttachments(connection.IDString);
            var retValue = new SortableBindingList<AttachmentItem>();

            if (attachments != null)
            {
                foreach (var a in attachments)
                {
                    retValue.Add(a);
                }
            }

            return retValue;
        }

        public override AttachmentItem GetAttachmentWithDataByID(string attachmentID)
        {
            Guid id;
            
            if (!Guid.TryParse(attachmentID, out id))
            {
                return null;
            }
            else
            {
                AttachmentItem attachmentItem = DataSource.Client.GetAttachmentById(id);
                return attachmentItem;
            }
        }

        public override AttachmentItem GetEmbeddedAttachment(string connectionID, PrivateAttachmentType privateSubType, bool offlineCacheSync = false)
        {
            if (string.IsNullOrEmpty(connectionID))
            {
                return null;
            }

            UIManager.ShowWaitProgress(MsgResources.DownloadingDocument, 2000);
            try
            {
                var data = DataSource.Client.GetEmbeddedAttachment(connectionID, privateSubType, offlineCacheSync);
                // The client returns the attachment as a serialized string, which is deserialized
                // into an AttachmentItem here.
                return SerializationManager.LoadObjectFromString<AttachmentItem>(data, false);
            }
            finally
            {
                // Hiding in finally keeps the wait dialog from staying open when the client call
                // or deserialization throws.
                UIManager.HideWaitProgress();
            }
        }

        public override SortableBindingList<AttachmentItem> GetPrivateAttachments(Connection connection, PrivateAttachmentType privateSubType)
        {
            if (connection == null)
            {
                // Unlike GetAttachments, a null connection returns null here, and no role
                // permission check is made before calling the client.
                return null;
            }
            var attachments = DataSource.Client.GetPrivateAttachments(connection.IDString, privateSubType);
            var retValue = new SortableBindingList<AttachmentItem>();

            if (attachments == null)
            {
                return retValue;
            }
            else
            {
                foreach (var a in attachments)
                {
                    retValue.Add(a);
                }
                return retValue;
            }
        }

        public override void SaveAttachment(AttachmentItem attachmentItem)
        {
            // The base implementation runs before the null check, whereas the overload below
            // checks for null first.
            base.SaveAttachment(attachmentItem);

            if (attachmentItem == null)
            {
                return;
            }

            UIManager.ShowWaitProgress(MsgResources.UploadingDocument);

            try
            {
                DataSource.Client.SaveAttachment(attachmentItem);
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        public override void SaveAttachment(AttachmentItem attachmentItem, byte[] data)
        {
            if (attachmentItem == null)
            {
                return;
            }

            base.SaveAttachment(attachmentItem, data);

            // Only the file name is sent, so a path such as C:\docs\report.pdf is stored as
            // report.pdf.
            attachmentItem.Filename = Path.GetFileName(attachmentItem.Filename);
            // The size comes from the byte array, and a null array records 0.
            attachmentItem.Size = data?.Length ?? 0;
            var result = DataSource.Client.SaveAttachment(attachmentItem);

            // A null save result means the metadata save gave no answer, so no upload is
            // attempted.
            if (result == null)
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToSaveTheDocumentAnUnknownErrorOccurred);
                return;
            }
            
            if (result.Result == SaveResult.Success)
            {
                // The same token source is read by the upload delegate and cancelled by the
                // dialog's cancel callback, which is how a user cancel reaches the client.
                CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
                // Captured by the upload delegate and read only after ShowCancellableWaitProgress
                // returns.
                bool uploadFailed = false;
                UIManager.ShowCancellableWaitProgress(MsgResources.UploadingDocument, () =>
                {
                    try
                    {
                        DataSource.Client.UploadAttachmentDocument(attachmentItem.ID, data, cancelTokenSource.Token);
                    }
                    catch (Exception ex)
                    {   
                        // Upload errors are caught so the progress dialog closes normally, and are
                        // reported once it has closed.
                        // Offline-switch exceptions are expected and left unlogged and unreported.
                        if(!ErrorManager.IsException<TryGoOfflineException>(ex))
                        {
                                uploadFailed = true;
                                LogManager.LogSilentError(ex);
                        }
                    }
                },
                    () =>
                {
                    cancelTokenSource.Cancel();
                });

                if (uploadFailed)
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToSaveTheDocumentAnUnknownErrorOccurred);
                }
            }
            else if (result.Result == SaveResult.MaxSizeAttachmentReached)
            {
                UIManager.ShowWarningMessage(MsgResources.UnableToSaveTheDocumentMaximumAttachmentSizeReached);
            }
            else
            {
                // The save result is converted to a string to append an error code to the message.
                UIManager.ShowErrorMessage(MsgResources.UnableToSaveTheDocumentErrorCode + (string)result);
            }
        }

        public override void UpdateAttachment(AttachmentItem attachmentItem, string filename, byte[] nullableBytes, string attachmentPath)
        {
            long size;
            // Only attachmentItem and attachmentPath are passed to the path-based SaveAttachment
            // overload. The filename and byte arguments are not used, and the size it reports is
            // discarded.
            SaveAttachment(attachmentItem, attachmentPath, out size);
        }

        protected override byte[] GetDocumentImpl(AttachmentItem attachmentItem, bool offlineCacheSync = false)
        {
            if (attachmentItem == null)
            {
                return null;
            }
            var cancelTokenSource = new CancellationTokenSource();
            byte[] document = null;

            // When the attachment has a file name, the dialog title adds it in quotes, for example
            // the downloading message followed by "report.pdf".
            var status = UIManager.ShowCancellableWaitProgress(
                    string.IsNullOrEmpty(attachmentItem.Filename) ? MsgResources.DownloadingDocument : MsgResources.DownloadingDocument + " " + attachmentItem.Filename.QuoteString(),
                    () =>
                    {
                        try
                        {
                            document = DataSource.Client.DownloadAttachmentDocument(attachmentItem.ID, offlineCacheSync, cancelTokenSource.Token);
                        }
                        catch (Exception ex)
                        { //silent error
                            // A failed download leaves document null, and offline-switch
                            // exceptions are not logged.
                            if (!ErrorManager.IsException<TryGoOfflineException>(ex))
                                LogManager.LogSilentError(ex);
                        }
                    },
                    () =>
                    {
                        cancelTokenSource.Cancel();
                    });

            // Any result other than OK, such as a cancel, returns null even if the download had
            // finished. An OK result can still return null when the download threw inside the
            // delegate.
            if(status != DialogResult.OK)
            {
                return null;
            }

            return document;
        }
    }
}
