/*
 * Shows one connection's attachments as selectable tiles in a GTK flow box, with a detail pane
 * that can be toggled for the first selected tile. Button clicks, the right-click popup and
 * selection changes reach handlers that builder.Autoconnect connects. The handlers call private
 * add, edit, update, delete, save and view methods, which work through AttachmentManager or the
 * data source and then call RefreshData. RefreshData reloads the tiles, reselects an attachment by
 * ID, refreshes the detail pane and recomputes control sensitivity in SetControlStates. That
 * sensitivity is decided by the connection, the readOnly and userIsReadOnly flags, and global
 * state such as offline mode, limited mode and a read-only data source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Client.Helpers;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Extensions;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.DetailViews
{
    public class AttachmentListView : Frame
    {
        private const int COMBO_BOX_STRING = 0;
        private const int COMBO_BOX_ENUM = 1;

        /// <summary>
        /// These fields are filled by builder.Autoconnect(this) in the private constructor, each
        /// matched to the builder object of the same name, so they are null until that call has
        /// run.
        /// </summary>
        [Builder.Object] private readonly Box boxDetails;
        [Builder.Object] private readonly Button butAdd, butEdit, butUpdateDocument, butView, butSaveAs, butDelete, butViewDeletedAttachments, butDetails, butRefresh;
        [Builder.Object] private readonly FlowBox fbAttachmentTilesView;
        [Builder.Object] private readonly ListStore storeAttachments;
        [Builder.Object] private readonly Menu mnuRightClick;
        [Builder.Object] private readonly MenuItem mnuNew, mnuEdit, mnuUpdateDocument, mnuViewAttachmentHistory, mnuView, mnuSaveAs;
        private readonly AttachmentDetailView attachmentDetailView;
        private readonly Connection connection;
        /// <summary>
        /// Set only through the ReadOnly property, so that every change also recomputes control
        /// sensitivity.
        /// </summary>
        private bool readOnly;
        /// <summary>
        /// Computed once in the constructor. It is true only when the user is not an administrator
        /// and has none of the add, delete or edit rights. It stays false when the connection
        /// manager is not ready or there is no user entity.
        /// </summary>
        private bool userIsReadOnly;

        public AttachmentItem CurrentAttachmentItem
        {
            get
            {
                // The property pattern covers both a null and an empty selection. With several
                // tiles selected, only the first one counts, and a child that is not an
                // AttachmentListItem gives null.
                if (this.fbAttachmentTilesView.SelectedChildren is { Length: > 0 })
                    return (this.fbAttachmentTilesView.SelectedChildren[0] as AttachmentListItem)?.Attachment;
                return null;
            }
        }

        public AttachmentItem[] CurrentAttachmentItems
        {
            get
            {
                // Returns null rather than an empty array when nothing is selected, so callers
                // test for null. Two selected tiles give a two-element array in SelectedChildren
                // order.
                if (this.fbAttachmentTilesView.SelectedChildren.Length == 0)
                    return null;
                var listItems = new List<AttachmentItem>();
                foreach (AttachmentListItem item in this.fbAttachmentTilesView.SelectedChildren)
                {
                    listItems.Add(item.Attachment);
                }
                return listItems.ToArray();
            }
        }

        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                readOnly = value;
                // The buttons and menu items are updated as soon as the flag changes.
                this.SetControlStates();
            }
        }

        /// <summary>
        /// Used by SetControlStates for the Add button and the New menu item. Without a connection,
        /// adding is always disabled, whatever the global state is.
        /// </summary>
        private bool CanAdd
        {
            get
            {
                if (this.connection == null)
                    return false;

                return ConnectionManager.IsReady
                       && !this.ReadOnly
                       && ConnectionManager.DataSource != null
                       && AttachmentManager.IsSupported
                       && !OfflineManager.IsOffline
                       && AttachmentManager.CanAddEditDelete(this.connection)
                       && !RegistrationManager.IsLimitedMode();
            }
        }

        /// <summary>
        /// Export rule: with no selection the result is false. Admins and vault owners may export
        /// whatever the per-document flags say. Anyone else needs every selected document to allow
        /// export, so with three items selected and one of them disallowing export, the result is
        /// false.
        /// </summary>
        public bool CanExportSelectedItems()
        {
            if (this.CurrentAttachmentItems == null)
                return false;
            
            if (EngineCurrencyManager.EngineOrDefault(this.connection).IsAdminOrVaultOwner)
                return true;
                
            foreach (var attachmentItem in this.CurrentAttachmentItems)
            {
                if (!attachmentItem.Document.AllowExport)
                    return false;
            }

            return true;
        }

        public AttachmentListView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The base Frame wraps the widget named "AttachmentListView" that the builder defines, so
        /// this object is that widget.
        /// </summary>
        private AttachmentListView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("AttachmentListView"))
        {
            // Must run before any field is touched: it fills the Builder.Object fields and
            // connects the On... handlers.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            BuilderHelper.Translate(this.mnuRightClick);

            this.connection = connection;
            this.attachmentDetailView = new AttachmentDetailView(connection);
            this.boxDetails.Add(this.attachmentDetailView);
            // The user's rights are read only when the connection manager is ready; otherwise
            // userIsReadOnly keeps its default of false.
            if (ConnectionManager.IsReady)
            {
                UserEntity user = EngineCurrencyManager.DataSourceEngine.Context.User.UserEntity;
                if (user != null)
                {
                    this.userIsReadOnly = !user.UserSecurity.IsAdministrator && !user.UserSecurity.CanAdd && !user.UserSecurity.CanDelete && !user.UserSecurity.CanEdit;
                }
            }

            // The initial load also sets control states. With a null connection it only clears the
            // tiles.
            this.RefreshData();
        }

        private void LoadDataInListView(IEnumerable<AttachmentItem> list)
        {
            // The tiles are cleared first, so a null list, as passed from the error path in
            // RefreshData, leaves the view empty.
            this.fbAttachmentTilesView.ClearWidgets();

            if (list == null)
                return;

            foreach (var item in list)
            {
                this.fbAttachmentTilesView.Add(new AttachmentListItem(item));
            }
        }

        private void AddAttachment(string[] files = null)
        {
            // A non-null result is passed to RefreshData as the attachment ID to reselect. A null
            // result skips the refresh.
            var connectionID = AttachmentManager.AddAttachment(this.connection, files);

            if (!connectionID.HasValue)
                return;

            this.RefreshData(connectionID);
        }

        private void DeleteAttachment()
        {
            // Nothing happens when nothing is selected.
            if (this.CurrentAttachmentItem == null)
                return;

            var attachmentItems = this.CurrentAttachmentItems;
            // Zero or one selected item gets a confirmation that names the file; two or more get a
            // generic confirmation, and each item is then deleted and logged in turn.
            if ((attachmentItems == null) || (attachmentItems.Length <= 1))
            {
                if (UIManager.ShowConfirmationMessage(string.Format(MsgResources.DoYouReallyWantToDeleteThisAttachmentX, this.CurrentAttachmentItem.Filename)))
                {
                    ConnectionManager.DataSource.Attachment.DeleteAttachment(this.CurrentAttachmentItem);
                    // The connection for the log entry is looked up from the attachment's
                    // ConnectionID before RefreshData replaces the tiles.
                    LogManager.LogAttachmentDeleted(EngineCurrencyManager.DataSourceEngine.FindConnection(this.CurrentAttachmentItem.ConnectionID), this.CurrentAttachmentItem.Title);
                    this.RefreshData();
                }
            }
            else if (UIManager.ShowConfirmationMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedAttachments))
            {
                foreach (var attachmentItem in this.CurrentAttachmentItems)
                {
                    ConnectionManager.DataSource.Attachment.DeleteAttachment(attachmentItem);
                    LogManager.LogAttachmentDeleted(EngineCurrencyManager.DataSourceEngine.FindConnection(attachmentItem.ConnectionID), attachmentItem.Title);
                }
                this.RefreshData();
            }
        }

        private void EditAttachment()
        {
            if (this.CurrentAttachmentItem == null)
                return;
            AttachmentWindow attachmentWindow = new AttachmentWindow(this.CurrentAttachmentItem, false, this.connection);
            try
            {
                // Only the -5 response saves the edited item. Any other response returns early:
                // the finally block still disposes the window, but the refresh below is skipped.
                if (attachmentWindow.Run() != -5)
                {
                    return;
                }
                GroupConnectionTypeManager.EnsureNonVirtualGroup(this.connection);
                ConnectionManager.DataSource.Attachment.SaveAttachment(this.CurrentAttachmentItem);
                LogManager.LogAttachmentEdited(EngineCurrencyManager.DataSourceEngine.FindConnection(this.CurrentAttachmentItem.ConnectionID), this.CurrentAttachmentItem.Title);
            }
            finally
            {
                attachmentWindow?.Dispose();
            }
            // Reached only after a save, so the tiles then show the edited values.
            this.RefreshData();
        }

        void OnButAdd(object sender, EventArgs args)
        {
            this.AddAttachment();
        }

        void OnButDelete(object sender, EventArgs args)
        {
            this.DeleteAttachment();
        }

        void OnButDetails(object sender, EventArgs args)
        {
            // Toggles the detail pane; RefreshDetails then fills or hides the detail view inside
            // it for the current selection.
            this.boxDetails.Visible = !this.boxDetails.Visible;
            this.RefreshDetails();
            this.SetControlStates();
        }

        void OnButtonReleased(object sender, ButtonReleaseEventArgs args)
        {
            // Only mouse button 3, the secondary button, opens the context menu; other releases
            // are ignored.
            if (args.Event.Button != 3)
            {
                return;
            }

            this.mnuRightClick.Popup();
        }

        void OnButEdit(object sender, EventArgs args)
        {
            this.EditAttachment();
        }

        void OnButUpdateDocument(object sender, EventArgs args)
        {
            this.UpdateAttachment();
        }

        void OnButView(object sender, EventArgs args)
        {
            this.ViewAttachment();
        }

        private void OnButViewDeletedAttachments(object sender, EventArgs args)
        {
            AttachmentHistoryWindow attachmentHistoryWindow = new AttachmentHistoryWindow(this.connection);
            try
            {
                attachmentHistoryWindow.Run();
                // After the history window closes, a full refresh reloads the tiles and also asks
                // ActionManager to refresh connections.
                this.RefreshData(null, true);
            }
            finally
            {
                attachmentHistoryWindow?.Dispose();
            }
        }

        void OnButRefresh(object sender, EventArgs args)
        {
            this.RefreshData(null, true);
        }

        void OnButSaveAs(object sender, EventArgs args)
        {
            this.SaveAsAttachment();
        }

        void OnSelectedChildrenChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
            this.RefreshDetails();
        }

        /// <summary>
        /// currentAttachmentID picks the tile to select after the reload; when it is null, the tile
        /// selected before the reload is kept. fullRefresh also refreshes the connection list.
        /// </summary>
        private void RefreshData(Guid? currentAttachmentID = null, bool fullRefresh = false)
        {
            if (this.connection == null)
            {
                this.ResetAttachments();
                return;
            }

            Guid? item = currentAttachmentID;
            using (DebugStopwatchManager.Create("GetAttachments", true, ProfilerLevel.Normal))
            {
                try
                {
                    // The current selection's ID is saved before LoadDataInListView clears the
                    // tiles, because clearing discards the selection.
                    if (currentAttachmentID == null && this.CurrentAttachmentItem != null)
                        item = this.CurrentAttachmentItem.ID;

                    var dataSource = AttachmentManager.GetAttachments(this.connection, EngineCurrencyManager.EngineOrDefault(this.connection));
                    LoadDataInListView(dataSource);
                }
                catch (Exception ex)
                {
                    // On failure the error is logged, the tiles are cleared and a generic message
                    // is shown. Selection, details and control states are still updated below, but
                    // against an empty view.
                    LogManager.LogSilentError(ex);
                    LoadDataInListView(null);
                    UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheApplicationLogForMoreInformation);
                }
            }

            // A tile is selected only if one with the remembered ID was reloaded; otherwise
            // nothing is selected and the detail view is hidden.
            this.SetCurrentAttachment(item);
            this.RefreshDetails();
            this.SetControlStates();

            if (fullRefresh)
                ActionManager.RefreshConnections(false, false, true);
        }

        private void RefreshDetails()
        {
            var attachmentItem = this.CurrentAttachmentItem;
            // With nothing selected, the detail view is hidden and SetControlStates is not called
            // here.
            if (attachmentItem == null)
            {
                this.attachmentDetailView.Visible = false;
                return;
            }
            this.attachmentDetailView.LoadDataInControls(attachmentItem);
            this.attachmentDetailView.Visible = true;
            // Control states are recomputed here as well, so callers that also call
            // SetControlStates run it twice.
            this.SetControlStates();
        }

        private void ResetAttachments()
        {
            this.fbAttachmentTilesView.ClearWidgets();
            this.SetControlStates();
        }

        private void SaveAsAttachment()
        {
            if (this.CurrentAttachmentItems == null)
                return;
            

            // With several items selected, each file is written straight into the user's Documents
            // folder without a save dialog.
            if (this.CurrentAttachmentItems.Length > 1)
            {
                var directory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

                foreach (var attachmentItem in this.CurrentAttachmentItems)
                {
                    // Path.GetFileName drops any directory part of the stored name. A null name
                    // becomes empty, so filePath equals the directory itself; IsInsideDirectory
                    // then gets "." and the item is skipped.
                    var filePath = Path.Combine(directory, Path.GetFileName(attachmentItem.Filename ?? string.Empty));
                    if (!IsInsideDirectory(directory, filePath))
                        continue;

                    AttachmentManager.SaveToFile(attachmentItem, filePath);
                }

                return;
            }

            // A single item gets a save panel that starts in Documents with its file name filled
            // in; an empty or whitespace choice saves nothing.
            UIManager.ShowSavePanel(FilterConsts.ALL_FILES_FILTER, this.CurrentAttachmentItem.Filename, delegate (string selectedFile)
            {
                if (string.IsNullOrWhiteSpace(selectedFile))
                    return;

                AttachmentManager.SaveToFile(this.CurrentAttachmentItem, selectedFile);
            }, System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments));
        }

        /// <summary>
        /// True only for a path strictly below the directory. For example, with directory
        /// "/home/u/Documents", "/home/u/Documents/a.txt" gives relative "a.txt" and true;
        /// "/home/u/x" gives "../x" and false; the directory itself gives "." and false. An empty
        /// directory means the current directory.
        /// </summary>
        private static bool IsInsideDirectory(string directory, string filePath)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            var relative = Path.GetRelativePath(basePath, Path.GetFullPath(filePath));
            return relative != "." && relative != ".."
                   && !relative.StartsWith(".." + Path.DirectorySeparatorChar)
                   && !Path.IsPathRooted(relative);
        }

        private void SetControlStates()
        {
            bool bPrivate = false;
            bool multidocument = false;
            if (this.connection != null)
            {
                // bPrivate needs the manager to allow add, edit and delete on this connection, no
                // limited mode and a writable data source, plus either a private connection or a
                // user who is not read-only. Without a connection, bPrivate stays false.
                bPrivate = AttachmentManager.CanAddEditDelete(this.connection) && !RegistrationManager.IsLimitedMode() && !ConnectionManager.DataSource.IsReadOnly && ((this.connection != null && this.connection.IsPrivate) || !this.userIsReadOnly);
                // More than one selected item counts as a multi-selection.
                multidocument = this.CurrentAttachmentItems != null && this.CurrentAttachmentItems.Length > 1;
            }

            this.butAdd.Sensitive = this.CanAdd && ((this.connection != null && this.connection.IsPrivate) || !this.userIsReadOnly) && !ConnectionManager.DataSource.IsReadOnly;
            this.mnuNew.Sensitive = this.butAdd.Sensitive;
            
            // Edit and Update Document work on one item only, so a multi-selection disables them.
            this.butEdit.Sensitive = (!this.ReadOnly && (CurrentAttachmentItem != null) && !OfflineManager.IsOffline) && bPrivate  && !multidocument;
            this.mnuEdit.Sensitive = this.butEdit.Sensitive;
            
            this.butUpdateDocument.Sensitive = (!this.ReadOnly && (CurrentAttachmentItem != null) && !OfflineManager.IsOffline) && bPrivate && !multidocument;
            this.mnuUpdateDocument.Sensitive = this.butUpdateDocument.Sensitive;
            
            // Delete, unlike Edit, stays enabled for a multi-selection, since DeleteAttachment
            // handles several items.
            this.butDelete.Sensitive = (!this.ReadOnly && (CurrentAttachmentItem != null) && !OfflineManager.IsOffline) && bPrivate;

            // View
            this.butView.Sensitive = (CurrentAttachmentItem != null) && !OfflineManager.IsOffline;
            // View needs exactly one selected item, no limited mode and a writable data source, on
            // top of being online.
            this.butView.Sensitive = this.butView.Sensitive && !multidocument && !RegistrationManager.IsLimitedMode() && !ConnectionManager.DataSource.IsReadOnly;
            this.mnuView.Sensitive = this.butView.Sensitive;
            
            // Save As also follows the export rule, checked for every selected item.
            this.butSaveAs.Sensitive = (CurrentAttachmentItem != null) && !OfflineManager.IsOffline && this.CanExportSelectedItems(); ;
            this.mnuSaveAs.Sensitive = this.butSaveAs.Sensitive;

            var historySupported = false;
            var dataSource = ConnectionManager.DataSource;
            if (dataSource != null)
            {
                historySupported = dataSource.AttachmentHistorySupported;
            }
            // Without a data source, history counts as unsupported and the deleted-attachments
            // button is hidden.
            this.butViewDeletedAttachments.Visible = historySupported;
            
            this.mnuViewAttachmentHistory.Visible = historySupported && !RegistrationManager.IsLimitedMode();
            this.butDetails.Sensitive = !RegistrationManager.IsLimitedMode();
            
            // The history menu item is enabled only when history is supported and at least one
            // item is selected.
            this.mnuViewAttachmentHistory.Sensitive = historySupported && (CurrentAttachmentItems != null);
        }

        private void SetCurrentAttachment(Guid? attachmentID)
        {
            // A null ID leaves the selection as it is.
            if (attachmentID == null)
                return;

            // The first tile whose attachment ID matches is selected and the loop stops; non-tile
            // children are skipped, and if no tile matches, the selection is left unchanged.
            foreach (var attachmentItem in this.fbAttachmentTilesView.Children)
            {
                var tile = attachmentItem as AttachmentListItem;
                if (tile == null)
                    continue;

                var attachment = tile.Attachment;
                if (attachment.ID != attachmentID)
                    continue;

                this.fbAttachmentTilesView.SelectChild(tile);
                return;
            }
        }

        private void UpdateAttachment()
        {
            // The document of the first selected item gives the file-type filter for the open
            // panel; without a document, nothing is offered.
            var documentConnection = this.CurrentAttachmentItem.Document;
            if (documentConnection == null)
                return;

            UIManager.ShowOpenPanel(DocumentTypeManager.GetFilter(documentConnection.DocumentType, documentConnection.ConnectionSubType), false, delegate (string[] filenames)
            {
                try
                {
                    // An empty result or an empty first name means the panel was cancelled; only
                    // the first chosen file is used.
                    if (ArrayUtils.IsNullOrEmpty(filenames) || string.IsNullOrEmpty(filenames[0]))
                    {
                        return;
                    }

                    DataSourceSettings dataSourceSettings = ConnectionManager.DataSourceSettings;
                    // Files larger than the data source's MaxFileSizeByte are rejected with a
                    // message that shows the limit formatted in bytes.
                    if (FileUtils.GetFileSize(filenames[0]) > dataSourceSettings.MaxFileSizeByte)
                    {
                        UIManager.ShowErrorMessage(string.Format(MsgResources.MaximumFileSize, FormatManager.FormatByteToString((long)dataSourceSettings.MaxFileSizeByte)));
                        return;
                    }
                    // A progress indicator is shown during the upload and logging and is disposed
                    // before the refresh.
                    using (new WaitProgressHandler(MsgResources.SavingAttachment))
                    {
                        // The stored name becomes the chosen file's name without its directory.
                        ConnectionManager.DataSource.Attachment.UpdateAttachment(this.CurrentAttachmentItem, Path.GetFileName(filenames[0]), null, filenames[0]);
                        LogManager.LogAttachmentDocumentUpdated(EngineCurrencyManager.DataSourceEngine.FindConnection(this.CurrentAttachmentItem.ConnectionID), this.CurrentAttachmentItem.Title);
                    }
                    this.RefreshData();
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                    UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheApplicationLogForMoreInformation);
                }
            });
        }

        private void ViewAttachment()
        {
            // Acts on the first selected item; SetControlStates keeps View disabled unless exactly
            // one item is selected.
            AttachmentManager.View(CurrentAttachmentItem);
        }

    }
}
