/*
 * Edits the document part of a connection: whether its content is kept as a local file, a link, or
 * data stored with the connection (Database or Embedded), together with the path or URL, web
 * credentials and read-only file information. The constructor normalises the stored mode and
 * LoadConnection fills the widgets and the isNew, embedDataInXml and
 * hasOfflineEmbeddedDataInfoData flags. The combo handler sets documentDataMode, and the browse
 * handler sets isUpdate and the path. SaveInConnection then validates through CanSaveConnection
 * and writes filename, size, mode and EmbeddedDataInfo from those flags, so the flags must be set
 * before a save.
 */
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using RemoteDesktopManager.AddOn;
using System;
using System.Collections.Generic;
using System.IO;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Client.Views.Connections.DocumentSettings
{
    /// <summary>
    /// The attributes tie this one view to each listed document type descriptor, so all of those
    /// document kinds share the same settings editor.
    /// </summary>
    [EditorForTypeDescriptor(typeof(CertificateDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(DefaultDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(EmailDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(ExcelDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(HtmlDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(ImageDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(OneNoteDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(PhonebookDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(PowerPointDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(RDDDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(RichTextEditorDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(SpreadsheetDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(TextEditorDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(TextPlainDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(VideoDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(VisioDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(WordDocumentTypeDescriptor))]
    public class DefaultDocumentSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Index of the model column that holds the DocumentDataMode value of each combo row;
        /// OnModeChanged reads the selected mode from it.
        /// </summary>
        private const int MODEL_COLUMN_MODE = 1;
        [Builder.Object]
        private readonly Button butBrowse;
        [Builder.Object]
        private readonly Button butNavigate;
        [Builder.Object]
        private readonly Button butSaveAs;
        [Builder.Object]
        private readonly Button butUpdateDocument;
        [Builder.Object]
        private readonly CheckButton chkUseDefaultCredentials;
        [Builder.Object]
        private readonly ComboBox cbMode;
        [Builder.Object]
        private readonly Entry txtURI;
        [Builder.Object]
        private readonly Label lblFileSize;
        [Builder.Object]
        private readonly Label lblCreator;
        [Builder.Object]
        private readonly Label lblCreationDate;
        /// <summary>
        /// True when the connection had no file name at load time; it chooses between the
        /// first-save path and the update path in SaveInConnection.
        /// </summary>
        private bool isNew;
        /// <summary>
        /// Set only for KeePassKdbx documents, whose bytes are written into Document.Data with the
        /// Embedded mode instead of being passed on as an attachment path.
        /// </summary>
        private bool embedDataInXml;
        /// <summary>
        /// Last mode picked in the combo, set by OnModeChanged; SaveInConnection branches on it
        /// rather than on the connection's stored mode.
        /// </summary>
        private DocumentDataMode documentDataMode;
        /// <summary>
        /// True when the connection already carries offline embedded bytes, or an empty-bytes
        /// marker. While true, SaveInConnection leaves EmbeddedDataInfo null.
        /// </summary>
        private bool hasOfflineEmbeddedDataInfoData;
        /// <summary>
        /// Set once the user picks a file through the browse dialog, so that saving an existing
        /// document replaces its content.
        /// </summary>
        private bool isUpdate;

        public DefaultDocumentSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            if (string.IsNullOrEmpty(this.Connection.Document.Filename) && (this.Connection.IsPrivate && PrivateConnectionManager.PrivateDataSource.Attachment.IsPrivateAttachmentSupported || !this.Connection.IsPrivate && ConnectionManager.DataSource.Attachment.IsPrivateAttachmentSupported) || this.Connection.Document.DocumentDataMode == DocumentDataMode.Embedded)
            {
                // A new document (no file name yet, as LoadConnection counts it) starts in Database
                // where private attachments are kept, and a stored Embedded mode is shown and edited
                // as Database. LoadConnection maps Embedded the same way when it picks the combo
                // selection.
                this.Connection.Document.DocumentDataMode = DocumentDataMode.Database;
            }
            // Runs after the mode normalisation above, so that the combo and the isNew flag see
            // the adjusted mode.
            this.LoadConnection();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Validation failures show their own message, and the connection is left untouched.
            if (!this.CanSaveConnection())
            {
                return false;
            }

            // Cleared up front; it is given a value again only by the final block of this method.
            connectionToSave.EmbeddedDataInfo = null;

            connectionToSave.Document.DocumentDataMode = this.documentDataMode;
            string offlineEmbeddedDataInfoSubtype;

            // For templates, any attachment already stored under this connection's ID and offline
            // subtype is deleted from the global data source before the new content is written.
            if (connectionToSave.IsTemplate)
            {
                offlineEmbeddedDataInfoSubtype = connectionToSave.HasOfflineEmbeddedDataInfo ? connectionToSave.OfflineEmbeddedDataInfo.SubType ?? string.Empty : string.Empty;
                BaseConnectionDataSource connectionDataSource = EngineCurrencyManager.GlobalEngine.DataSource;
                AttachmentItem attachment = AttachmentManager.GetEmbeddedAttachment(connectionDataSource.Engine, connectionToSave.IDString, offlineEmbeddedDataInfoSubtype);

                if (attachment != null)
                {
                    connectionDataSource.Attachment.DeleteAttachment(attachment);
                }
            }

            switch (this.documentDataMode)
            {
                case DocumentDataMode.Embedded:
                case DocumentDataMode.Database:
                    // First save of a document: the file name and size come from the path in
                    // txtURI rather than from existing stored data.
                    if (this.isNew)
                    {
                        if (this.embedDataInXml)
                        {
                            connectionToSave.Document.DocumentDataMode = DocumentDataMode.Embedded;
                            // Keeps bytes already loaded into Document.Data; only when there are
                            // none is the file at txtURI read from disk.
                            connectionToSave.Document.Data = connectionToSave.Document?.Data ?? FileUtils.ReadAllBytes(this.txtURI.Text);
                        }
                        else
                        {
                            connectionToSave.Document.DocumentDataMode = DocumentDataMode.Database;
                        }

                        string fileName = System.IO.Path.GetFileName(this.txtURI.Text);

                        // An empty path clears the document: Filename becomes empty and Size -1,
                        // which LoadConnection later shows as an empty size label.
                        if (string.IsNullOrEmpty(fileName))
                        {
                            connectionToSave.OfflineEmbeddedDataInfo?.ClearDocumentInformation();
                            connectionToSave.Document.Filename = string.Empty;
                            connectionToSave.Document.Size = -1;
                        }
                        else
                        {
                            connectionToSave.Document.Filename = fileName;
                            // Do not change the size of the file if the content did not change.
                            // It could raise a sync when the user performing the action does not have the right to modify the connection.
                            long fileSize = ArrayUtils.IsNullOrEmpty(connectionToSave.OfflineEmbeddedDataInfo?.Data) ? FileUtils.GetFileSize(this.txtURI.Text) : connectionToSave.OfflineEmbeddedDataInfo.Data.Length;

                            connectionToSave.Document.Size = fileSize;

                            Daldevel.RemoteDesktopManager.Business.DataSourceSettings settings = ConnectionManager.DataSourceSettings;

                            // Example: with MaxFileSizeByte set to 10 MB, a 12 MB file shows the
                            // error and returns false, though Filename and Size have already been
                            // written to connectionToSave by then.
                            if ((this.documentDataMode is DocumentDataMode.Embedded or DocumentDataMode.Database) && connectionToSave.Document.Size > settings.MaxFileSizeByte)
                            {
                                UIManager.ShowErrorMessage(string.Format(MsgResources.MaximumFileSize, FormatManager.FormatByteToString(settings.MaxFileSizeByte, false, false)));
                                return false;
                            }
                        }
                    }
                    else if (this.isUpdate)
                    {
                        // Existing document with a newly browsed file: the content is replaced
                        // from the path, and then the name and size are refreshed from the same
                        // file.
                        ConnectionManager.UpdateDocument(connectionToSave, this.txtURI.Text);
                        connectionToSave.Document.Filename = System.IO.Path.GetFileName(this.txtURI.Text);
                        connectionToSave.Document.Size = FileUtils.GetFileSize(this.txtURI.Text);
                    }
                    // Runs for both new and existing documents, with the connection's offline-sync
                    // setting.
                    DocumentTypeManager.CheckForOfflineSyncMaxFileSize(connectionToSave, this.documentDataMode, connectionToSave.Security.SynchronizeDocumentToOfflineMode);
                    break;
                // A link keeps the full text as its Filename and has no known size.
                case DocumentDataMode.Link:
                    connectionToSave.Document.DocumentDataMode = DocumentDataMode.Link;
                    connectionToSave.Document.Filename = this.txtURI.Text;
                    connectionToSave.Document.Size = -1;
                    break;
                // Any other mode is saved as File. Size is refreshed only when the file exists, so
                // a missing path keeps the previous size.
                default:
                    connectionToSave.Document.DocumentDataMode = DocumentDataMode.File;
                    connectionToSave.Document.Filename = this.txtURI.Text;
                    if (File.Exists(this.txtURI.Text))
                    {
                        connectionToSave.Document.Size = FileUtils.GetFileSize(this.txtURI.Text);
                    }
                    break;
            }

            if (!this.hasOfflineEmbeddedDataInfoData)
            {
                // EmbeddedDataInfo is built only when no offline data is present, or after a
                // browse. It carries the chosen path for a new or updated Database/Embedded
                // document that is not stored inside the XML, and it stays null otherwise.
                if (ArrayUtils.IsNullOrEmpty(connectionToSave.OfflineEmbeddedDataInfo?.Data) || this.isUpdate)
                {
                    connectionToSave.EmbeddedDataInfo = (this.isNew || this.isUpdate) && this.documentDataMode is DocumentDataMode.Embedded or DocumentDataMode.Database && !this.embedDataInXml ? new EmbeddedDataInfo(this.txtURI.Text, null) : null;
                }
            }

            connectionToSave.Document.UseWebDefaultCredentials = this.chkUseDefaultCredentials.Active;

            return true;
        }

        /// <summary>
        /// Checks the mode selected in the combo against the path. None of the checks apply to
        /// templates or default settings.
        /// </summary>
        private bool CanSaveConnection()
        {
            DocumentDataMode selectedMode = WidgetUtils.GetSelectedValue<DocumentDataMode>(this.cbMode);

            // File mode requires a path, and for a new connection the file must also exist. Group,
            // Link and Credital document types are exempt.
            if (!this.IsTemplateOrDefaultSettingsMode && selectedMode == DocumentDataMode.File
                                                       && this.Connection.Document.DocumentType != DocumentConnectionType.Group
                                                       && this.Connection.Document.DocumentType != DocumentConnectionType.Link
                                                       && this.Connection.Document.DocumentType != DocumentConnectionType.Credital)
            {
                if (string.IsNullOrEmpty(this.txtURI.Text) || (this.IsNew && !File.Exists(this.txtURI.Text)))
                {
                    UIManager.ShowValidationMessage(MsgResources.TheFilenameIsRequired);

                    return false;
                }
            }

            if (!this.IsTemplateOrDefaultSettingsMode && selectedMode == DocumentDataMode.Link && string.IsNullOrEmpty(this.txtURI.Text) && this.Connection.Document.DocumentType != DocumentConnectionType.Group)
            {
                UIManager.ShowValidationMessage(MsgResources.TheUrlIsNotValid);

                return false;
            }

            // Embedded mode passes with a non-empty path when the connection already exists, the
            // file exists, or the document already holds data; any other case shows the
            // filename-required message.
            if (!this.IsTemplateOrDefaultSettingsMode && selectedMode == DocumentDataMode.Embedded && this.Connection.Document.DocumentType != DocumentConnectionType.Group
                && this.Connection.Document.DocumentType != DocumentConnectionType.Link)
            {
                if (!string.IsNullOrEmpty(this.txtURI.Text))
                {
                    if (!this.IsNew || File.Exists(this.txtURI.Text) || this.Connection.Document.Data != null)
                    {
                        return true;
                    }
                }

                UIManager.ShowValidationMessage(MsgResources.TheFilenameIsRequired);

                return false;
            }

            return true;
        }

        private void LoadConnection()
        {
            // A connection counts as new when its document has no file name yet.
            this.isNew = string.IsNullOrEmpty(this.Connection.Document.Filename);
            this.embedDataInXml = this.Connection.Document.DocumentType == DocumentConnectionType.KeePassKdbx;

            // Embedded is shown as Database, matching the constructor's normalisation; the lambda
            // below selects the combo row that equals this mode.
            DocumentDataMode mode = this.Connection.Document.DocumentDataMode == DocumentDataMode.Embedded ? DocumentDataMode.Database : this.Connection.Document.DocumentDataMode;
            List<DocumentDataMode> dataMode = [DocumentDataMode.Embedded];

            // Database is added to the modes offered when any of these conditions holds: an
            // existing document not in Database mode, no data source, private attachments
            // unsupported for the connection's side, or a local template.
            if (!this.isNew && mode != DocumentDataMode.Database
             || this.Engine.DataSource is null
             || this.Connection.IsPrivate && !PrivateConnectionManager.PrivateDataSource.Attachment.IsPrivateAttachmentSupported
             || !this.Connection.IsPrivate && !this.Engine.DataSource.Attachment.IsPrivateAttachmentSupported
             || this.Connection.LocalTemplate)
            {
                dataMode.Add(DocumentDataMode.Database);
            }
            // Editing with credentials, or editing a template on a data source that cannot store
            // document templates in the database, adds both stored modes.
            if (this.ConnectionEditMode == ConnectionEditMode.EditWithCredential
                || this.Engine.DataSource?.SupportsDocumentTemplatesStoredInDatabase == false && this.ConnectionEditMode == ConnectionEditMode.Template)
            {
                dataMode.Add(DocumentDataMode.Database);
                dataMode.Add(DocumentDataMode.Embedded);
            }
            WidgetUtils.PopulateLocalized(this.cbMode, (value) => value == mode, [.. dataMode]);

            this.txtURI.Text = this.Connection.Document.Filename;
            this.chkUseDefaultCredentials.Active = this.Connection.Document.UseWebDefaultCredentials;

            string[] fsSizeSuffixes = new string[] { "B", "KB", "MB", "GB", "TB" };
            double dblFsSize = this.Connection.Document.Size;
            int i = 0;

            // Divides by 1024 until the value drops below 1024 or the largest suffix is reached.
            // Example: 1536 bytes gives 1.5 KB, and 5,368,709,120 bytes gives 5 GB.
            while (dblFsSize >= 1024 && i < fsSizeSuffixes.Length - 1)
            {
                ++i;
                dblFsSize /= 1024;
            }
            
            // A size of 0 or the -1 "unknown" marker leaves the label empty.
            this.lblFileSize.Text = dblFsSize > 0 ? $"{dblFsSize:0.##} {fsSizeSuffixes[i]}" : string.Empty;

            this.lblCreator.Text = this.Connection.CreatedBy;
            this.lblCreationDate.Text = this.Connection.CreationDateTime?.ToString() ?? string.Empty;

            // An empty-bytes marker counts as present data too, so SaveInConnection will not build
            // EmbeddedDataInfo for it.
            this.hasOfflineEmbeddedDataInfoData = !ArrayUtils.IsNullOrEmpty(this.Connection.OfflineEmbeddedDataInfo?.Data) || this.Connection.OfflineEmbeddedDataInfo?.IsEmptyBytes == true;
        }

        private void OnButBrowse(object sender, EventArgs args)
        {
            if (this.Connection is null)
            {
                return;
            }

            // The panel opens at the current path with the filter for this document type; only the
            // first selected file is used.
            UIManager.ShowOpenPanel(DocumentTypeService.GetFilter(this.Connection), false, (filenames) =>
            {
                if (ArrayUtils.IsNullOrEmpty(filenames))
                {
                    return;
                }

                this.txtURI.Text = filenames[0];

                if (string.IsNullOrEmpty(this.txtURI.Text))
                {
                    return;
                }

                // Marks that new content was chosen, which sends SaveInConnection into its update
                // path.
                this.isUpdate = true;

                // The update-document button shares this handler; when it is the sender, the
                // existing offline data no longer blocks SaveInConnection from building
                // EmbeddedDataInfo.
                if (sender is Button btn && btn.Handle.Equals(this.butUpdateDocument.Handle))
                {
                    this.hasOfflineEmbeddedDataInfoData = false;
                }
            }, this.txtURI.Text);
        }

        private void OnButNavigate(object sender, EventArgs args)
        {
            try
            {
                WebBrowserService.OpenBrowser(this.txtURI.Text);
            }
            catch (Exception e)
            {
                // A failure to open the browser is only written to the console, and the user sees
                // no message.
                Console.WriteLine(e);
            }
        }

        private void OnModeChanged(object sender, EventArgs args)
        {
            if (!this.cbMode.GetActiveIter(out TreeIter selectedItem))
            {
                return;
            }

            // Stores the choice that SaveInConnection later uses, before the widgets are shown or
            // hidden for it.
            this.documentDataMode = (DocumentDataMode)this.cbMode.Model.GetValue(selectedItem, MODEL_COLUMN_MODE);

            this.butNavigate.Visible = this.documentDataMode == DocumentDataMode.Link;
            this.butBrowse.Visible = this.documentDataMode is DocumentDataMode.Embedded or DocumentDataMode.Database;
            this.chkUseDefaultCredentials.Visible = this.documentDataMode == DocumentDataMode.Link;

            // Picking a mode other than the one stored on the connection clears the path, since a
            // file path and a URL are not interchangeable.
            if (this.Connection.Document.DocumentDataMode != this.documentDataMode)
            {
                this.txtURI.Text = string.Empty;
            }

            bool isEmbeddedOrDatabase = this.documentDataMode is DocumentDataMode.Embedded or DocumentDataMode.Database;

            // Save-as and update apply only to stored content that already exists. The next line
            // overrides the browse visibility set above, so browse shows for a new stored document
            // or for File mode.
            this.butSaveAs.Visible = this.butUpdateDocument.Visible = isEmbeddedOrDatabase && !this.isNew;
            this.butBrowse.Visible = this.isNew && isEmbeddedOrDatabase || this.documentDataMode == DocumentDataMode.File;

            // Reports the new mode to listeners under the "documentDataMode" key.
            OptionChangeManager.SignalChanges(sender, "documentDataMode", this.documentDataMode);
        }

        private void OnSaveAs(object sender, EventArgs args)
        {
            // Export needs the current role to be able to execute this connection; otherwise an
            // error is shown and nothing is exported.
            if (!this.Engine.Role.CanExecute(this.Connection))
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToExecuteAction);
                return;
            }

            ActionManager.ExportDocumentAs(this.Connection);
        }
    }
}
