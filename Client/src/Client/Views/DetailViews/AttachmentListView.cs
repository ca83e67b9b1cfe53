/*
 * Shows one connection's attachments as tiles in a flow box, with a details pane that can be
 * toggled, and runs add, edit, update, view, save-as and delete through AttachmentManager and the
 * data source. The constructor loads the builder layout and works out whether the user is
 * read-only and whether the connection's check-out state allows actions. It then calls
 * RefreshData. RefreshData reloads every tile, selects an attachment again by ID, reloads the
 * details pane and recomputes which buttons are enabled. Each action that succeeds in changing
 * data ends with RefreshData, and each selection change re-runs SetControlStates and
 * RefreshDetails.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Client.Helpers;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using MsgResources = Daldevel.RemoteDesktopManager.Properties.MsgResources;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Client.Views.DetailViews
{
    public class AttachmentListView : BaseView
    {
        private const int COMBO_BOX_STRING = 0;
        private const int COMBO_BOX_ENUM = 1;

        #region Builder Attribut

        /// <summary>
        /// These fields are filled by builder.Autoconnect in the constructor, matched by field name
        /// to the builder file's objects; the null initializers only satisfy the readonly
        /// declarations.
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.Box boxDetails = null;
        [Gtk.Builder.Object] private readonly Gtk.Button butAdd = null;
        [Gtk.Builder.Object] private readonly Gtk.Button butEdit = null;
        [Gtk.Builder.Object] private readonly Gtk.Button butUpdateDocument = null;
        [Gtk.Builder.Object] private readonly Gtk.Button butView = null;
        [Gtk.Builder.Object] private readonly Gtk.Button butSaveAs = null;
        [Gtk.Builder.Object] private readonly Gtk.Button butDelete = null;
        [Gtk.Builder.Object] private readonly Gtk.Button butViewDeletedAttachments = null;
        [Gtk.Builder.Object] private readonly Gtk.Button butDetails = null;
        [Gtk.Builder.Object] private readonly Gtk.Button butRefresh = null;
        [Gtk.Builder.Object] private readonly Gtk.FlowBox fbAttachmentTilesView = null;
        [Gtk.Builder.Object] private readonly Gtk.ListStore storeAttachments = null;
        [Gtk.Builder.Object] private readonly Gtk.Menu mnuRightClick = null;
        [Gtk.Builder.Object] private readonly Gtk.MenuItem mnuNew = null;
        [Gtk.Builder.Object] private readonly Gtk.MenuItem mnuEdit = null;
        [Gtk.Builder.Object] private readonly Gtk.MenuItem mnuUpdateDocument = null;
        [Gtk.Builder.Object] private readonly Gtk.MenuItem mnuViewAttachmentHistory = null;
        [Gtk.Builder.Object] private readonly Gtk.MenuItem mnuView = null;
        [Gtk.Builder.Object] private readonly Gtk.MenuItem mnuSaveAs = null;
        #endregion

        /// <summary>
        /// Created once in the constructor and hosted inside boxDetails; RefreshDetails reloads it
        /// with the selected item and shows or hides it.
        /// </summary>
        private readonly AttachmentDetailView attachmentDetailView;
        private readonly Connection connection;
        /// <summary>
        /// Computed once from the connection's check-out info in the constructor and never updated
        /// afterwards, so it reflects the state at the moment the view was built.
        /// </summary>
        private readonly bool isActionAllowedByCheckOut;
        private bool readOnly;
        /// <summary>
        /// Stays false when ConnectionManager is not ready or there is no user entity; a private
        /// connection bypasses it in SetControlStates.
        /// </summary>
        private bool userIsReadOnly;

        /// <summary>
        /// Read fresh from the flow box on every access, so it changes as soon as the selection or
        /// the tiles change; null when nothing is selected or the first selected child is not an
        /// AttachmentListItem.
        /// </summary>
        public AttachmentItem CurrentAttachmentItem =>
            this.fbAttachmentTilesView.SelectedChildren?.Length > 0 ? 
                (fbAttachmentTilesView.SelectedChildren[0] as AttachmentListItem)?.Attachment
                : null;

        /// <summary>
        /// Returns null rather than an empty array when nothing is selected, which callers test
        /// for.
        /// </summary>
        public AttachmentItem[] CurrentAttachmentItems
        {
            get
            {
                if (this.fbAttachmentTilesView.SelectedChildren.Length == 0)
                {
                    return null;
                }

                var attachments = new List<AttachmentItem>();

                // The foreach casts each selected child to AttachmentListItem, so a selected child
                // of another type would throw InvalidCastException.
                foreach(AttachmentListItem kv in fbAttachmentTilesView.SelectedChildren)
                    attachments.Add(kv.Attachment);

                return attachments.ToArray();
            }
        }

        public bool ReadOnly
        {
            get => this.readOnly;
            // Setting the value recomputes control states at once, so buttons follow the new
            // read-only mode without a reload.
            set
            {
                this.readOnly = value;
                this.SetControlStates();
            }
        }

        /// <summary>
        /// Without a connection this is false; otherwise every condition must hold, including
        /// online mode, check-out permission, manager permission and not being in limited mode.
        /// </summary>
        private bool CanAdd
        {
            get
            {
                if (this.connection == null)
                {
                    return false;
                }

                return ConnectionManager.IsReady && !this.ReadOnly && ConnectionManager.DataSource != null
                    //avoid show message error if User is in read only
                    && Engine.DataSource.Attachment.IsSupported
                    && !this.Engine.IsOffline && this.isActionAllowedByCheckOut
                    && AttachmentManager.CanAddEditDelete(this.Engine, this.connection)
                    && !RegistrationManager.IsLimitedMode(Engine);
            }
        }

        /// <summary>
        /// Builds the builder here and chains to the private constructor, so that the same builder
        /// can both supply the base root object and be autoconnected.
        /// </summary>
        public AttachmentListView(ConnectionEngine engine, Connection connection) : this(engine, connection, BuilderHelper.CreateBuilder(GetBuilderFile()))
        {
        }

        private AttachmentListView(ConnectionEngine engine, Connection connection, Gtk.Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(AttachmentListView)))
        {
            // Must run before any builder field is used; boxDetails is read a few lines below.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            BuilderHelper.Translate(this.mnuRightClick);
            this.connection = connection;

            // Created before RefreshData at the end, because RefreshDetails loads data into this
            // view.
            this.attachmentDetailView = new AttachmentDetailView(connection);
            this.boxDetails.Add(this.attachmentDetailView);


            if (ConnectionManager.IsReady)
            {
                var user = this.Engine.Context.User.UserEntity;
                if (user != null)
                {
                    // The user is read-only only when not an administrator and lacking all three
                    // of add, delete and edit rights; any single right makes this false.
                    this.userIsReadOnly = !user.UserSecurity.IsAdministrator && !user.UserSecurity.CanAdd && !user.UserSecurity.CanDelete && !user.UserSecurity.CanEdit;
                }
            }

            var checkOutInfo = ConnectionStateManager.GetCheckoutInfo(this.Engine, this.connection);
            // The check-out info is passed both as a one-element array and on its own, together
            // with whether the connection counts as a group and whether it is a Web connection.
            this.isActionAllowedByCheckOut = ConnectionStateManager.IsActionAllowedByCheckOut(this.Engine, checkOutInfo.ToSingleArray(), checkOutInfo, ConnectionDefinitionManager.IsGroupType(this.connection, true), this.connection.ConnectionType == ConnectionType.Web);
            // Called last because SetControlStates reads the connection, the check-out flag and
            // userIsReadOnly set above.
            this.RefreshData();
        }

        private void LoadDataInListView(IEnumerable<AttachmentItem> list)
        {
            // Clearing comes first, so a null list leaves an empty view; otherwise one tile is
            // added per attachment, in the list's order.
            this.fbAttachmentTilesView.ClearWidgets();

            if (list == null)
                return;

            foreach(AttachmentItem attachment in list)
                this.fbAttachmentTilesView.Add(new AttachmentListItem(this.Engine, attachment));
        }

        #region File/Open
        private void AddAttachment(string[] files = null)
        {
            // When no ID comes back, nothing was added and the view is left untouched; otherwise
            // the new ID is passed on so that the refresh selects the new tile.
            var attachmentId = AttachmentManager.AddAttachment(this.Engine, this.connection, files);
            if(!attachmentId.HasValue){
                return;
            }

            this.RefreshData(attachmentId);
        }
        #endregion

        private void DeleteAttachment()
        {
            if (this.CurrentAttachmentItem == null)
                return;

            var items = this.CurrentAttachmentItems;
            // With two or more tiles selected, one confirmation covers them all, and each deletion
            // is logged against the connection found from that attachment's ConnectionID.
            if (items != null && items.Length > 1)
            {
                if (!UIManager.ShowConfirmationMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedAttachments))
                    return;

                foreach (var attachment in this.CurrentAttachmentItems)
                {
                    ConnectionManager.DataSource.Attachment.DeleteAttachment(attachment);
                    LogManager.LogAttachmentDeleted(this.Engine, this.Engine.FindConnection(attachment.ConnectionID), attachment.Title);
                }
            }
            else if (UIManager.ShowConfirmationMessage(string.Format(MsgResources.DoYouReallyWantToDeleteThisAttachmentX, this.CurrentAttachmentItem.Filename)))
            {
                ConnectionManager.DataSource.Attachment.DeleteAttachment(this.CurrentAttachmentItem);
                LogManager.LogAttachmentDeleted(this.Engine, this.Engine.FindConnection(this.CurrentAttachmentItem.ConnectionID), this.CurrentAttachmentItem.Title);
            }
            else
                return;

            // The deleted tile is still selected at this point, so RefreshData captures its ID,
            // finds no match after the reload and leaves nothing selected.
            this.RefreshData();
        }

        private void EditAttachment()
        {
            if (this.CurrentAttachmentItem == null)
                return;

            // The window receives the selected item itself; on Ok that same item object is saved
            // below.
            using var window = new AttachmentWindow(this.CurrentAttachmentItem, false, this.connection, string.Empty);
            if (window.Run() != (int)Gtk.ResponseType.Ok)
                return;

            // Runs before the save and the log entry.
            GroupConnectionTypeManager.EnsureNonVirtualGroup(this.Engine, this.connection);
            ConnectionManager.DataSource.Attachment.SaveAttachment(this.CurrentAttachmentItem);
            LogManager.LogAttachmentEdited(this.Engine, this.Engine.FindConnection(this.CurrentAttachmentItem.ConnectionID), this.CurrentAttachmentItem.Title);
            this.RefreshData();
        }

        #region UI Events

        private void OnButAdd(object sender, EventArgs args)
        {
            this.AddAttachment();
        }

        private void OnButDelete(object sender, EventArgs args)
        {
            this.DeleteAttachment();
        }

        private void OnButDetails(object sender, EventArgs args)
        {
            // Only boxDetails is toggled here; RefreshDetails still decides whether the inner
            // detail view is shown.
            this.boxDetails.Visible = !this.boxDetails.Visible;
            this.RefreshDetails();
            this.SetControlStates();
        }

        private void OnButtonReleased(object sender, Gtk.ButtonReleaseEventArgs args)
        {
            // Only mouse button 3 (the right button) opens the popup menu; other releases are
            // ignored.
            if (args.Event.Button != 3)
                return;

            this.mnuRightClick.Popup();
        }

        private void OnButEdit(object sender, EventArgs args)
        {
            this.EditAttachment();
        }

        private void OnButUpdateDocument(object sender, EventArgs args)
        {
            this.UpdateAttachment();
        }

        private void OnButView(object sender, EventArgs args)
        {
            this.ViewAttachment();
        }

        private void OnButViewDeletedAttachments(object sender, EventArgs args)
        {
            using var window = new AttachmentHistoryWindow(this.connection);
            window.Run();
            // A full refresh also refreshes the connections through ActionManager once the history
            // window has closed.
            this.RefreshData(null, true);
        }

        private void OnButRefresh(object sender, EventArgs args)
        {
            this.RefreshData(null, true);
        }

        private void OnButSaveAs(object sender, EventArgs args)
        {
            this.SaveAsAttachment();
        }

        private void OnSelectedChildrenChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
            this.RefreshDetails();
        }
        #endregion

        /// <summary>
        /// An explicit currentAttachmentID takes precedence over the current selection when
        /// choosing which tile to select after the reload.
        /// </summary>
        private void RefreshData(Guid? currentAttachmentID = null, bool fullRefresh = false)
        {
            if (this.connection == null)
            {
                this.ResetAttachments();
                return;
            }

            // The selected ID has to be captured before LoadDataInListView destroys the tiles and
            // their selection. Example: if tile X is selected, RefreshData() keeps X, reloads and
            // selects X again; AddAttachment passes the new ID, so the new tile is selected
            // instead.
            var tempCurrentAttachmentID = currentAttachmentID;
            using (DebugStopwatchManager.Create("GetAttachments"))
            {
                try
                {
                    if (currentAttachmentID == null && this.CurrentAttachmentItem != null)
                    {
                        tempCurrentAttachmentID = this.CurrentAttachmentItem.ID;
                    }

                    var listAttachment = AttachmentManager.GetAttachments(this.Engine, this.connection);
                    this.LoadDataInListView(listAttachment);
                }
                catch (Exception ex)
                {
                    // If loading fails, the list is cleared instead of keeping stale tiles, and the
                    // user is told. The captured ID then matches nothing, so no tile is selected.
                    LogManager.LogSilentError(ex);
                    this.LoadDataInListView(null);
                    UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheApplicationLogForMoreInformation);
                }
            }

            // Restoring the selection comes before the details and the control states, because
            // both read the selection.
            this.SetCurrentAttachment(tempCurrentAttachmentID);
            this.RefreshDetails();
            this.SetControlStates();
            if (fullRefresh)
            {
                ActionManager.RefreshConnections(this.Engine);
            }
        }

        /// <summary>
        /// Also calls SetControlStates when an item is shown, so callers that call it again only
        /// repeat the work.
        /// </summary>
        private void RefreshDetails()
        {
            // With no selection, the details pane is hidden rather than showing the previous item.
            if (this.CurrentAttachmentItem == null)
            {
                this.attachmentDetailView.Visible = false;
                return;
            }

            this.attachmentDetailView.LoadDataInControls(this.CurrentAttachmentItem);
            this.attachmentDetailView.Visible = true;
            this.SetControlStates();
        }

        private void ResetAttachments()
        {
            // Used when there is no connection; clears the tiles without touching the data source.
            this.fbAttachmentTilesView.ClearWidgets();
            this.SetControlStates();
        }

        private void SaveAsAttachment()
        {
            if (this.CurrentAttachmentItems == null)
                return;

            // With several items, no dialog is shown: each file goes straight into the Documents
            // folder under the file-name part of its Filename. For example, "reports/a.pdf"
            // becomes Documents/a.pdf; empty, "." and ".." names are skipped, and items with the
            // same name map to the same path.
            if (this.CurrentAttachmentItems.Length > 1)
            {
                var directory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                foreach (var item in this.CurrentAttachmentItems)
                {

                    var fileName = System.IO.Path.GetFileName(item.Filename);
                    if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
                    {
                        continue;
                    }

                    var path = System.IO.Path.Combine(directory, fileName);
                    AttachmentManager.SaveToFile(this.Engine, item, path);
                }

                return;
            }

            // For a single item, the save panel opens in Documents with the stored file name
            // proposed; a blank result saves nothing.
            UIManager.ShowSavePanel(FilterConsts.ALL_FILES_FILTER, this.CurrentAttachmentItem.Filename, selectedFile =>
            {
                if (string.IsNullOrWhiteSpace(selectedFile))
                {
                    return;
                }

                // CurrentAttachmentItem is read when the callback runs, not when the panel was
                // opened.
                AttachmentManager.SaveToFile(this.Engine, this.CurrentAttachmentItem, selectedFile);

            }, Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
        }

        private void SetControlStates()
        {
            var connectionCanEdit = false;
            var multipleSelection = false;
            if (this.connection != null)
            {
                // Private connections skip the userIsReadOnly test, so a read-only user can still
                // edit attachments on a private connection.
                connectionCanEdit = AttachmentManager.CanAddEditDelete(this.Engine, this.connection) && !RegistrationManager.IsLimitedMode(Engine) && !ConnectionManager.DataSource.IsReadOnly && ((this.connection?.IsPrivate ?? false) || !this.userIsReadOnly);
                // A multiple selection disables Edit, Update and View below, but not Delete or
                // Save As.
                multipleSelection = this.CurrentAttachmentItems?.Length > 1;
            }

            this.butAdd.Sensitive = this.CanAdd && ((this.connection?.IsPrivate ?? false) || !this.userIsReadOnly) && !ConnectionManager.DataSource.IsReadOnly;
            // Each menu item copies its button's state, so menu and toolbar agree; Delete has no
            // menu item mirrored here.
            this.mnuNew.Sensitive = this.butAdd.Sensitive;
            this.butEdit.Sensitive = (!this.ReadOnly && this.CurrentAttachmentItem != null && !this.Engine.IsOffline) && connectionCanEdit && !multipleSelection;
            this.mnuEdit.Sensitive = this.butEdit.Sensitive;
            this.butUpdateDocument.Sensitive = (!this.ReadOnly && this.CurrentAttachmentItem != null && !this.Engine.IsOffline) && connectionCanEdit && !multipleSelection;
            this.mnuUpdateDocument.Sensitive = this.butUpdateDocument.Sensitive;
            this.butDelete.Sensitive = (!this.ReadOnly && this.CurrentAttachmentItem != null && !this.Engine.IsOffline) && connectionCanEdit;
            this.butView.Sensitive = this.CurrentAttachmentItem != null &&
                                     !this.Engine.IsOffline && !multipleSelection && !RegistrationManager.IsLimitedMode(Engine) && !ConnectionManager.DataSource.IsReadOnly;
            this.mnuView.Sensitive = this.butView.Sensitive;
            this.butSaveAs.Sensitive = this.CurrentAttachmentItem != null && !this.Engine.IsOffline && CanExportSelectedItems();
            this.mnuSaveAs.Sensitive = this.butSaveAs.Sensitive;

            var dbSupported = false;
            var dataSource = ConnectionManager.DataSource;
            if (dataSource != null)
                dbSupported = dataSource.AttachmentHistorySupported;

            // The history button is shown only when the data source supports attachment history.
            // Its menu item is also hidden in limited mode, and enabling it additionally needs
            // check-out permission and a selection.
            this.butViewDeletedAttachments.Visible = dbSupported;
            this.mnuViewAttachmentHistory.Visible = dbSupported && !RegistrationManager.IsLimitedMode(Engine);
            this.butDetails.Sensitive = !RegistrationManager.IsLimitedMode(Engine);
            this.mnuViewAttachmentHistory.Sensitive = this.isActionAllowedByCheckOut && dbSupported && this.CurrentAttachmentItems != null;
        }

        private void SetCurrentAttachment(Guid? attachmentID)
        {
            // A null ID leaves whatever selection the reload produced; an ID with no matching tile
            // leaves nothing selected.
            if (attachmentID == null)
                return;

            foreach (var child in this.fbAttachmentTilesView.Children)
            {
                if (child is AttachmentListItem item)
                {
                    var id = item.Attachment.ID;
                    if (id != attachmentID)
                        continue;

                    // Stops at the first tile whose attachment ID matches; children that are not
                    // AttachmentListItem are skipped.
                    this.fbAttachmentTilesView.SelectChild(item);
                    break;
                }
            }
        }

        private void UpdateAttachment()
        {
            // Only attachments whose Document is a DocumentConnection can be updated; the open
            // panel's filter comes from its document type and subtype.
            if (!(this.CurrentAttachmentItem.Document is DocumentConnection document))
                return;

            UIManager.ShowOpenPanel(DocumentTypeManager.GetFilter(this.Engine, document.DocumentType, document.ConnectionSubType), false, filenames =>
            {
                try
                {
                    //don't update current document if nothing is selected
                    if (filenames.IsNullOrEmpty() ||
                        string.IsNullOrEmpty(filenames[0]))
                    {
                        return;
                    }

                    var dsSettings = ConnectionManager.DataSourceSettings;
                    // A file larger than MaxFileSizeByte is rejected before upload while an equal
                    // size passes; with a limit of 1000 bytes, a 1000-byte file is accepted and a
                    // 1001-byte file is refused.
                    if (FileUtils.GetFileSize(filenames[0]) > dsSettings.MaxFileSizeByte)
                    {
                        UIManager.ShowErrorMessage(string.Format(MsgResources.MaximumFileSize, FormatManager.FormatByteToString(dsSettings.MaxFileSizeByte)));
                        return;
                    }

                    // The wait dialog stays up through both the update and the log entry and is
                    // disposed before the refresh.
                    using (var waitDialog = new WaitProgressHandler(MsgResources.SavingAttachment))
                    {
                        ConnectionManager.DataSource.Attachment.UpdateAttachment(this.CurrentAttachmentItem, System.IO.Path.GetFileName(filenames[0]), null, filenames[0]);
                        LogManager.LogAttachmentDocumentUpdated(this.Engine, this.Engine.FindConnection(this.CurrentAttachmentItem.ConnectionID), this.CurrentAttachmentItem.Title);
                    }

                    // The refresh is inside the try, so a reload failure after a successful update
                    // is logged and reported by the handler below.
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
            // Has no selection check of its own; SetControlStates enables View only when exactly
            // one attachment is selected.
            AttachmentManager.View(this.Engine, this.CurrentAttachmentItem);
        }

        /// <summary>
        /// No selection gives false and admins or vault owners always get true; otherwise every
        /// selected attachment's document must allow export, so one disallowed item blocks Save As
        /// for the whole selection.
        /// </summary>
        public bool CanExportSelectedItems()
        {
            if (this.CurrentAttachmentItems == null)
            {
                return false;
            }

            if (this.Engine.IsAdminOrVaultOwner)
            {
                return true;
            }

            foreach (var a in this.CurrentAttachmentItems)
            {
                if (!a.Document.AllowExport)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
