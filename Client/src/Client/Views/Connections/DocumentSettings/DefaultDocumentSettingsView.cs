/*
 * A GTK settings panel for document connections that lets the user choose where a document's data
 * lives (embedded in the connection, at a location, or in the data source cache) and pick its
 * file. The constructor normalises the stored mode and calls LoadConnection, which fills the
 * widgets and sets the isNew, embedDataInXml and hasOfflineEmbeddedDataInfoData flags.
 * OnModeChanged copies the combo's choice into documentDataMode and switches button visibility,
 * and the browse handler sets isUpdate when a file is picked. SaveInConnection runs
 * CanSaveConnection first, then writes mode, filename, size and EmbeddedDataInfo into the target
 * connection from these flags, returning false when validation or the size limit fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using AttachmentManager = Daldevel.RemoteDesktopManager.Managers.AttachmentManager;
using ConnectionManager = Daldevel.RemoteDesktopManager.Managers.ConnectionManager;
using DocumentTypeManager = Daldevel.RemoteDesktopManager.Managers.DocumentTypeManager;
using EngineCurrencyManager = Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager;
using FormatManager = Daldevel.RemoteDesktopManager.Managers.FormatManager;
using MsgResources = Daldevel.RemoteDesktopManager.Properties.MsgResources;
using OptionChangeManager = Daldevel.RemoteDesktopManager.Managers.OptionChangeManager;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using WebBrowserService = Daldevel.RemoteDesktopManager.Kernel.WebBrowserService;

namespace Client.Views.Connections.DocumentSettings
{
    /// <summary>
    /// The attributes list each document type descriptor this view is declared as the settings
    /// editor for.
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
        /// Index of the combo model column that holds the DocumentDataMode value read back in
        /// OnModeChanged.
        /// </summary>
        private const int MODEL_COLUMN_MODE = 1;

        [Builder.Object] private readonly Button butBrowse;
        [Builder.Object] private readonly Button butNavigate;
        [Builder.Object] private readonly Button butSaveAs;
        [Builder.Object] private readonly Button butUpdateDocument;
        [Builder.Object] private readonly CheckButton chkUseDefaultCredentials;
        [Builder.Object] private readonly ComboBox cbMode;
        [Builder.Object] private readonly Entry txtURI;

        [Builder.Object] private readonly Label lblFileSize;
        [Builder.Object] private readonly Label lblCreator;
        [Builder.Object] private readonly Label lblCreationDate;

        /// <summary>
        /// True when the document had no filename at load; it selects the new-file path in
        /// SaveInConnection and decides whether Browse or Update/Save As is offered.
        /// </summary>
        private bool isNew;

        /// <summary>
        /// Set only for RdpConnection documents; new ones then keep their bytes in Document.Data
        /// under DataInClientWorkingFolder instead of getting an EmbeddedDataInfo.
        /// </summary>
        private bool embedDataInXml;

        /// <summary>
        /// Written only by OnModeChanged and read by SaveInConnection, so it holds the enum default
        /// until the combo reports a selection.
        /// </summary>
        private DocumentDataMode documentDataMode;

        /// <summary>
        /// True when the loaded connection already carried offline embedded data (non-empty or
        /// flagged as empty bytes); it stops SaveInConnection from rebuilding EmbeddedDataInfo, and
        /// picking a file through the Update button clears it.
        /// </summary>
        private bool hasOfflineEmbeddedDataInfoData;

        /// <summary>
        /// Set once a file is chosen in the open dialog and never reset, so any later save treats
        /// the document as replaced.
        /// </summary>
        private bool isUpdate;

        public DefaultDocumentSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            // A new document (no file name yet, as LoadConnection counts it) where private
            // attachments are kept, and entries stored in the client working folder, are handled as
            // data-source cache entries, so the mode is rewritten before LoadConnection reads it.
            if (string.IsNullOrEmpty(Connection.Document.Filename) && (Connection.IsPrivate && Engine.UserEngine.DataSource.Attachment.IsPrivateAttachmentSupported ||
                          !Connection.IsPrivate && ConnectionManager.DataSource.Attachment.IsPrivateAttachmentSupported) ||
                Connection.Document.DocumentDataMode == DocumentDataMode.DataInClientWorkingFolder)
                Connection.Document.DocumentDataMode = DocumentDataMode.DataInDataSourceCache;

            // Must run after the mode rewrite above, because it reads Document.DocumentDataMode
            // and Filename to set the flags and the combo selection.
            LoadConnection();
        }
        

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Validation comes first, so a failed check returns before connectionToSave is
            // modified.
            if (!CanSaveConnection()) return false;

            // Cleared here so that only the block near the end of this method can set it again.
            connectionToSave.EmbeddedDataInfo = null;

            connectionToSave.Document.DocumentDataMode = documentDataMode;

            // For templates, any embedded attachment already stored for this connection ID and
            // subtype in the global data source is deleted before the new data is written; the
            // subtype falls back to an empty string when there is no offline info.
            if (connectionToSave.IsTemplate)
            {
                string subType = connectionToSave.HasOfflineEmbeddedDataInfo ? connectionToSave.OfflineEmbeddedDataInfo.SubType : null;

                subType ??= string.Empty;

                BaseConnectionDataSource dataSource = EngineCurrencyManager.GlobalEngine.DataSource;

                AttachmentItem embeddedAttachment = AttachmentManager.GetEmbeddedAttachment(dataSource.Engine, connectionToSave.IDString, subType, false);

                if (embeddedAttachment != null)
                    dataSource.Attachment.DeleteAttachment(embeddedAttachment);
            }

            switch (documentDataMode)
            {
                case DocumentDataMode.DataInClientWorkingFolder:
                case DocumentDataMode.DataInDataSourceCache:
                    // A new document either gets its file bytes read into Document.Data (RDP, kept
                    // unless Data is already set) or is switched to cache mode so the file is
                    // uploaded later through EmbeddedDataInfo.
                    if (isNew)
                    {
                        if (embedDataInXml)
                        {
                            connectionToSave.Document.DocumentDataMode = DocumentDataMode.DataInClientWorkingFolder;
                            connectionToSave.Document.Data = connectionToSave.Document?.Data ?? FileUtils.ReadAllBytes(txtURI.Text);
                        }
                        else
                        {
                            connectionToSave.Document.DocumentDataMode = DocumentDataMode.DataInDataSourceCache;
                        }

                        var filename = Path.GetFileName(txtURI.Text);
                        // An empty path, for example after a mode change cleared the text box,
                        // resets the document info, and -1 marks the size as unknown.
                        if (string.IsNullOrEmpty(filename))
                        {
                            connectionToSave.OfflineEmbeddedDataInfo?.ClearDocumentInformation();
                            connectionToSave.Document.Filename = string.Empty;
                            connectionToSave.Document.Size = -1;
                        }
                        else
                        {
                            connectionToSave.Document.Filename = filename;
                            // The `!= false` test is true both when OfflineEmbeddedDataInfo is
                            // null and when its data is empty; only then is the size read from the
                            // file on disk, otherwise it is the length of the offline bytes.
                            long size = connectionToSave.OfflineEmbeddedDataInfo?.Data.IsNullOrEmpty() != false ? FileUtils.GetFileSize(txtURI.Text) : connectionToSave.OfflineEmbeddedDataInfo.Data.Length;
                            connectionToSave.Document.Size = size;

                            DataSourceSettings settings = ConnectionManager.DataSourceSettings;

                            if (documentDataMode == DocumentDataMode.DataInClientWorkingFolder ||
                                documentDataMode == DocumentDataMode.DataInDataSourceCache)
                            {
                                // If MaxFileSizeByte were 10485760 and the file 12 MB, the
                                // formatted limit is shown and false is returned, so the caller
                                // treats the save as failed.
                                if (connectionToSave.Document.Size > settings.MaxFileSizeByte)
                                {
                                    UIManager.ShowErrorMessage(
                                        string.Format(MsgResources.MaximumFileSize, FormatManager.FormatByteToString(settings.MaxFileSizeByte)));

                                    return false;
                                }
                            }
                        }
                    }
                    else
                        if (isUpdate)
                        {
                            // An existing document is replaced only when a file was picked; the
                            // filename and size are then refreshed from that path.
                            ConnectionManager.UpdateDocument(Engine, connectionToSave, txtURI.Text);
                            connectionToSave.Document.Filename = Path.GetFileName(txtURI.Text);
                            connectionToSave.Document.Size = FileUtils.GetFileSize(txtURI.Text);
                        }

                    // Both the new and existing branches finish with the offline-sync size check,
                    // using the connection's own offline synchronisation setting.
                    DocumentTypeManager.CheckForOfflineSyncMaxFileSize(Engine, connectionToSave, documentDataMode,
                        connectionToSave.Security.SynchronizeDocumentToOfflineMode);
                    break;

                case DocumentDataMode.DataAtLocation:
                    connectionToSave.Document.DocumentDataMode = DocumentDataMode.DataAtLocation;
                    // In location mode the text is stored as is, and the size is set to -1 because
                    // it is not tracked.
                    connectionToSave.Document.Filename = txtURI.Text;
                    connectionToSave.Document.Size = -1;
                    break;

                default:
                    // This branch covers EmbeddedInConnection and any other mode; the size is
                    // updated only when the text names an existing local file, otherwise the
                    // previous size stays.
                    connectionToSave.Document.DocumentDataMode = DocumentDataMode.EmbeddedInConnection;
                    connectionToSave.Document.Filename = txtURI.Text;
                    if (File.Exists(txtURI.Text))
                        connectionToSave.Document.Size = FileUtils.GetFileSize(txtURI.Text);
                    break;
            }


            // EmbeddedDataInfo is rebuilt only when no offline data existed at load and either the
            // target has no offline bytes or a file was picked; it points at the chosen path only
            // for new or updated cache or working-folder documents that are not kept in
            // Document.Data.
            if (!hasOfflineEmbeddedDataInfoData && (connectionToSave.OfflineEmbeddedDataInfo?.Data.IsNullOrEmpty() != false || isUpdate))
            {
                connectionToSave.EmbeddedDataInfo =
                    ((isNew || isUpdate) && (documentDataMode == DocumentDataMode.DataInClientWorkingFolder ||
                        documentDataMode == DocumentDataMode.DataInDataSourceCache)) && !embedDataInXml
                        ? new EmbeddedDataInfo(txtURI.Text)
                        : null;
            }
            connectionToSave.Document.UseWebDefaultCredentials = chkUseDefaultCredentials.Active;

            return true;
        }

        private bool CanSaveConnection()
        {
            // The mode is read from the combo itself rather than from documentDataMode, and every
            // check below is skipped in template or default-settings mode.
            DocumentDataMode mode = cbMode.GetSelectedValue<DocumentDataMode>(-1);
            if (!IsTemplateOrDefaultSettingsMode && mode == DocumentDataMode.EmbeddedInConnection && Connection.Document.DocumentType != DocumentConnectionType.CredentialsVault &&
                Connection.Document.DocumentType != DocumentConnectionType.SecureGateway && Connection.Document.DocumentType != DocumentConnectionType.Unknown)
            {
                // Embedded documents need a filename, and for a new connection that file must
                // exist on disk; CredentialsVault, SecureGateway and Unknown types are exempt.
                if (string.IsNullOrEmpty(txtURI.Text) || !(!IsNew || File.Exists(txtURI.Text)))
                {
                    UIManager.ShowValidationMessage(MsgResources.TheFilenameIsRequired);
                    return false;
                }
            }

            if (!IsTemplateOrDefaultSettingsMode && mode == DocumentDataMode.DataAtLocation && string.IsNullOrEmpty(txtURI.Text) && Connection.Document.DocumentType != DocumentConnectionType.CredentialsVault)
            {
                UIManager.ShowValidationMessage(MsgResources.TheUrlIsNotValid);
                return false;
            }

            if (!IsTemplateOrDefaultSettingsMode && mode == DocumentDataMode.DataInClientWorkingFolder &&
                Connection.Document.DocumentType != DocumentConnectionType.CredentialsVault &&
                Connection.Document.DocumentType != DocumentConnectionType.SecureGateway)
            {
                // Working-folder documents pass when the path is filled in and the connection is
                // not new, the file exists, or bytes are already in Document.Data.
                if (!string.IsNullOrEmpty(txtURI.Text) && (!IsNew || File.Exists(txtURI.Text) || Connection.Document.Data != null))
                {
                    return true;
                }

                UIManager.ShowValidationMessage(MsgResources.TheFilenameIsRequired);
                return false;
            }

            return true;
        }

        private void LoadConnection()
        {
            // An empty filename is what marks the document as new; the constructor's mode rewrite
            // uses the same test.
            isNew = string.IsNullOrEmpty(Connection.Document.Filename);

            embedDataInXml = Connection.Document.DocumentType == DocumentConnectionType.RdpConnection;
        
            DocumentDataMode mode = Connection.Document.DocumentDataMode;
            // Working-folder data is presented as the cache mode, and the working-folder entry
            // itself is always hidden below.
            if (mode == DocumentDataMode.DataInClientWorkingFolder)
                mode = DocumentDataMode.DataInDataSourceCache;

            List<DocumentDataMode> hiddenModes = new List<DocumentDataMode>(1)
            {
                DocumentDataMode.DataInClientWorkingFolder
            };

            BaseConnectionDataSource dataSource = Engine.DataSource;
            // The cache choice is hidden for an existing document stored elsewhere, with no data
            // source, when the relevant engine lacks private attachment support, or for a local
            // template.
            if (!isNew && mode != DocumentDataMode.DataInDataSourceCache || dataSource == null ||
                Connection.IsPrivate && !Engine.UserEngine.DataSource.Attachment.IsPrivateAttachmentSupported ||
                !Connection.IsPrivate && !dataSource.Attachment.IsPrivateAttachmentSupported ||
                Connection.LocalTemplate
                )
            {
                // If the connection already contains data in the cache we don't want to be able to change its value.
                hiddenModes.Add(DocumentDataMode.DataInDataSourceCache);
            }

            // Templates always, and default settings when the data source cannot store document
            // templates, lose both cache-based choices.
            if (ConnectionEditMode == ConnectionEditMode.Template ||
                (dataSource?.SupportsDocumentTemplatesStoredInDatabase == false && ConnectionEditMode == ConnectionEditMode.DefaultSettings))
            {
                // The data source does not supports embedded attachments for templates/default settings so we cannot embed data in the cache.
                hiddenModes.Add(DocumentDataMode.DataInDataSourceCache);
                hiddenModes.Add(DocumentDataMode.DataInClientWorkingFolder);
            }


            // The combo selects the entry equal to the normalised mode and leaves out the hidden
            // modes.
            cbMode.PopulateLocalized<DocumentDataMode>(value => value == mode, hiddenModes.ToArray());

            txtURI.Text = Connection.Document.Filename;

            chkUseDefaultCredentials.Active = Connection.Document.UseWebDefaultCredentials;

            // The size is divided by 1024 until it drops below 1024 or reaches TB; 1536 becomes
            // "1.5 KB" and 3221225472 becomes "3 GB", while 0 or -1 leaves the label empty.
            string[] sizeSuffixes = { "B", "KB", "MB", "GB", "TB" };
            double fileSize = Connection.Document.Size;
            int suffixIndex = 0;

            while (fileSize >= 1024 && suffixIndex < sizeSuffixes.Length - 1)
            {
                fileSize /= 1024;
                suffixIndex++;
            }

            lblFileSize.Text = fileSize > 0 ? $"{fileSize:0.##} {sizeSuffixes[suffixIndex]}" : string.Empty;
            lblCreator.Text = Connection.CreatedBy;
            lblCreationDate.Text = Connection.CreationDateTime?.ToString() ?? string.Empty;

            // Empty-bytes offline data counts as existing data, so a zero-length document also
            // blocks EmbeddedDataInfo from being rebuilt.
            hasOfflineEmbeddedDataInfoData = !Connection.OfflineEmbeddedDataInfo.Data.IsNullOrEmpty() || Connection.OfflineEmbeddedDataInfo.IsEmptyBytes;
        }

        private void OnButBrowse(object sender, EventArgs args)
        {
            if (Connection == null)
            {
                return;
            }

            // Both the Browse and Update buttons use this handler; the dialog opens at the current
            // path and uses the filter for this connection's document type.
            UIManager.ShowOpenPanel(DocumentTypeService.GetFilter(Engine, Connection), false, filenames =>
            {
                if (filenames.IsNullOrEmpty()) return;

                txtURI.Text = filenames[0];
                if (string.IsNullOrEmpty(txtURI.Text)) return;

                // Any successful pick sets isUpdate, whichever button opened the dialog.
                isUpdate = true;

                // Comparing native handles tells the Update button apart, and only that button
                // clears the offline-data flag so the new file replaces the stored data.
                if (sender is Button b && b.Handle.Equals(butUpdateDocument.Handle))
                {
                    hasOfflineEmbeddedDataInfoData = false;
                }
            }, txtURI.Text);
        }

        private void OnButNavigate(object sender, EventArgs args)
        {
            try
            {
                WebBrowserService.OpenBrowser(txtURI.Text);
            }
            catch (Exception e)
            {
                // A failure to open the browser is only written to the console; the user sees no
                // message.
                Console.WriteLine(e);
            }
        }

        private void OnModeChanged(object sender, EventArgs args)
        {
            // With no active entry the previous mode and button states are kept.
            if (!cbMode.GetActiveIter(out TreeIter iter))
                return;

            documentDataMode = (DocumentDataMode)cbMode.Model.GetValue(iter, MODEL_COLUMN_MODE);

            butNavigate.Visible = documentDataMode == DocumentDataMode.DataAtLocation;
            butBrowse.Visible = documentDataMode == DocumentDataMode.DataInClientWorkingFolder ||
                                documentDataMode == DocumentDataMode.DataInDataSourceCache;
            chkUseDefaultCredentials.Visible = documentDataMode == DocumentDataMode.DataAtLocation;

            // Switching away from the stored mode clears the path, so a value entered for one mode
            // is not saved under another.
            if (Connection.Document.DocumentDataMode != documentDataMode)
                txtURI.Text = string.Empty;

            bool canChangeDocument = documentDataMode == DocumentDataMode.DataInClientWorkingFolder || documentDataMode == DocumentDataMode.DataInDataSourceCache;
            // Save As and Update apply only to an existing document held in the cache or working
            // folder.
            butSaveAs.Visible = butUpdateDocument.Visible = !isNew && canChangeDocument;
            // This overrides the earlier Browse visibility: Browse is offered for a new cache
            // document or for embedded mode.
            butBrowse.Visible = isNew && canChangeDocument || documentDataMode == DocumentDataMode.EmbeddedInConnection;

            // Other listeners are notified of the new mode through the change manager.
            OptionChangeManager.SignalChanges(sender, nameof(documentDataMode), documentDataMode);
        }

        private void OnSaveAs(object sender, EventArgs args)
        {
            // The export runs only when the current role may execute this connection; otherwise an
            // error is shown.
            if (!Engine.Role.CanExecute(Connection))
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToExecuteAction);

                return;
            }

            ActionManager.ExportDocumentAs(Engine, Connection, true);
        }
    }
}
