/*
 * A modal dialog that lists attachment history for a connection and lets the user compare, revert,
 * resurrect and delete entries. A non-null connection switches it into delete mode, which lists
 * deleted attachments and offers resurrect; otherwise it lists one attachment's history and offers
 * revert and compare. RefreshData fills storeHistory with the entity in column 0, while
 * storeFilter hides rows that do not match the search text. Every action reads the selection
 * through CurrentAttachmentHistories, runs under a wait progress and ends by refreshing the list.
 * Selection changes call SetControlStates, which sets the visibility and enabled state of paired
 * buttons and menu items and fills the detail fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows
{
    public class AttachmentHistoryWindow : BaseModalDialog
    {
        public AttachmentHistoryWindow(Connection connection) : this(connection, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/AttachmentHistoryWindow.cs"))
        {
        }

        private AttachmentHistoryWindow(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("AttachmentHistoryWindow"))
        {
            // Binds the [UI] fields and connects the handlers by name; every field use below
            // depends on it.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            BuilderHelper.Translate(mnuRightClick);

            dataSource = EngineCurrencyManager.CurrentUIEngine.DataSource;
            this.connection = connection;

            // Case-insensitive substring match over file name, title, both user names and the
            // action description, so "log" matches a file named "Log.txt". An empty search shows
            // every row, and a row whose column 0 is not an entity is hidden.
            storeFilter.VisibleFunc = (model, iter) =>
            {
                var search = txtSearch.Text.ToLowerInvariant();
                if (string.IsNullOrEmpty(search))
                {
                    return true;
                }

                var i = model.GetValue(iter, ATTACHMENTHISTORYENTITY) as AttachmentHistoryEntity;
                if (i == null)
                {
                    return false;
                }

                return i.FileName.ToLowerInvariant().Contains(search) || i.Title.ToLowerInvariant().Contains(search) || i.ModifiedUsername.ToLowerInvariant().Contains(search) || i.ModifiedLoggedUsername.ToLowerInvariant().Contains(search) || i.HistoryTypeDescription.ToLowerInvariant().Contains(search);
            };

            // Rows must be loaded and the first one selected before SetControlStates, so the
            // buttons and detail fields reflect real data on first display.
            RefreshData();

            SetControlStates();
        }

        #region Properties

        /// <summary>
        /// Resolves the selected paths against the model the selection reports, so they line up
        /// with the rows as displayed. Returns an empty array, never null, when nothing is
        /// selected.
        /// </summary>
        private AttachmentHistoryEntity[] CurrentAttachmentHistories
        {
            get
            {
                var currentAttachmentHistories = new List<AttachmentHistoryEntity>();

                foreach (var path in tvHistory.Selection.GetSelectedRows(out var model))
                {
                    if (model.GetIter(out var iter, path))
                    {
                        currentAttachmentHistories.Add(model.GetValue(iter, ATTACHMENTHISTORYENTITY) as AttachmentHistoryEntity);
                    }
                }

                return currentAttachmentHistories.ToArray();
            }
        }

        /// <summary>
        /// Delete mode takes the ID from the connection; otherwise it takes the owning connection
        /// of the attachment item.
        /// </summary>
        private Guid CurrentConnectionID => connection?.ID ?? attachmentItem.ConnectionID;

        private bool IsDeleteMode => connection != null;

        #endregion


        #region Private Methods

        #region Event Handlers

        /// <summary>
        /// Closing answers Accept and then hides the dialog.
        /// </summary>
        private void OnButCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Accept);
            Hide();
        }

        private void OnButCompare(object sender, EventArgs e)
        {
            CompareAttachments();
        }

        private void OnButDelete(object sender, EventArgs e)
        {
            DeleteAttachments();
        }

        private void OnButDeleteAll(object sender, EventArgs e)
        {
            DeleteAttachments(true);
        }

        private void OnButRessurect(object sender, EventArgs e)
        {
            ResurrectAttachments();
        }

        private void OnButRevert(object sender, EventArgs e)
        {
            RevertAttachment();
        }

        /// <summary>
        /// Needs exactly two selected rows. The first is shown as the old side and the second as
        /// the new side: with rows 2 and 5 selected, row 2 is on the left. Each side is labelled
        /// "file name - modified date", and the generated HTML diff opens in the compare view.
        /// </summary>
        private void CompareAttachments()
        {
            var attachmentHistories = CurrentAttachmentHistories.ToList();
            if (attachmentHistories.IsEmpty() || attachmentHistories.Count != 2)
            {
                return;
            }

            var oldHistory = attachmentHistories[0];
            if (oldHistory == null)
            {
                return;
            }

            var newHistory = attachmentHistories[1];
            if (newHistory == null)
            {
                return;
            }

            var oldContent = oldHistory.Data;
            var newContent = newHistory.Data;
            var descriptionA = oldHistory.FileName + " - " + oldHistory.ModifiedDate.ToString(FormatManager.GetDateTimeFormat());
            var descriptionB = newHistory.FileName + " - " + newHistory.ModifiedDate.ToString(FormatManager.GetDateTimeFormat());
            var path = DiffPlexHelper.GenerateDiffHtml(descriptionA, oldContent, descriptionB, newContent, ManifestManager.GetText("Daldevel.RemoteDesktopManager.Resources.Html.DiffPlex.htm"));
            Kernel.UIService.ShowCompareView(Engine, path);
        }

        /// <summary>
        /// Returns false when the store is empty, so no success message appears. Both passes walk
        /// the unfiltered store, so the search text does not limit what is deleted.
        /// </summary>
        private bool DeleteAllAttachments()
        {
            if (storeHistory.IterNChildren() < 1)
            {
                return false;
            }

            var source = Engine.DataSource;
            if (IsDeleteMode)
            {
                // In delete mode, every row's attachment has all its history removed; the callback
                // returns false so the walk continues through every row.
                storeHistory.Foreach((model, _, iter) =>
                {
                    var history = model.GetValue(iter, ATTACHMENTHISTORYENTITY) as AttachmentHistoryEntity;
                    if (history == null)
                    {
                        return false;
                    }

                    source.Attachment.DeleteAllAttachmentHistory(CurrentConnectionID, history.AttachmentID);
                    return false;
                });
            }

            // In both modes, the first row's attachment ID selects whose entire history is
            // cleared.
            storeHistory.GetIterFirst(out var iter);
            var attachment = storeHistory.GetValue(iter, ATTACHMENTHISTORYENTITY) as AttachmentHistoryEntity;
            if (attachment == null)
            {
                return false;
            }

            source.Attachment.DeleteAllAttachmentHistory(CurrentConnectionID, attachment.AttachmentID);
            return true;
        }

        /// <summary>
        /// The return inside try still runs finally, so delete-all also hides the progress, shows
        /// the success message and refreshes. After an exception, success stays false and only the
        /// error message is shown.
        /// </summary>
        private void DeleteAttachments(bool deleteAll = false)
        {
            UIManager.ShowWaitProgress(MsgResources.DeletingAttachmentsHistory);

            var success = false;
            try
            {
                if (deleteAll)
                {
                    success = DeleteAllAttachments();
                    return;
                }

                success = DeleteSelectedAttachments();
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex.Message);
                UIManager.ShowMessage(MsgResources.ThereWasAnErrorDeletingTheAttachments);
            }
            finally
            {
                UIManager.HideWaitProgress();

                if (success)
                {
                    UIManager.ShowMessage(MsgResources.AttachmentsSuccessfullyDeleted);
                }

                RefreshData();
            }
        }

        /// <summary>
        /// Returns false when nothing is selected. In delete mode, each selected row clears all
        /// history for its attachment; otherwise only that row's own history record is removed, by
        /// its ID.
        /// </summary>
        private bool DeleteSelectedAttachments()
        {
            var histories = CurrentAttachmentHistories;
            if (histories.IsEmpty())
            {
                return false;
            }

            var source = Engine.DataSource;
            foreach (var history in histories)
            {
                if (IsDeleteMode)
                {
                    source.Attachment.DeleteAllAttachmentHistory(CurrentConnectionID, history.AttachmentID);
                }
                else
                {
                    source.Attachment.DeleteAttachmentHistory(history.ID);
                }
            }

            return true;
        }

        /// <summary>
        /// Only the right mouse button, number 3, opens the context menu; other buttons are
        /// ignored.
        /// </summary>
        private void OnButtonReleased(object sender, ButtonReleaseEventArgs args)
        {
            if (args.Event.Button != 3)
            {
                return;
            }

            mnuRightClick.Popup();
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            SetControlStates();
        }

        private void OnMnuCompare(object sender, EventArgs args)
        {
            CompareAttachments();
        }

        private void OnMnuDelete(object sender, EventArgs args)
        {
            DeleteAttachments();
        }

        private void OnMnuDeleteAll(object sender, EventArgs args)
        {
            DeleteAttachments(true);
        }

        private void OnMnuResurrect(object sender, EventArgs args)
        {
            ResurrectAttachments();
        }

        private void OnMnuRevert(object sender, EventArgs args)
        {
            RevertAttachment();
        }

        private void RefreshData()
        {
            // Column 0 holds the entity and the remaining columns are display text. Dates show
            // the full date-time, as the detail fields do.
            storeHistory.Clear();
            // Delete mode loads the connection's deleted attachments; otherwise it loads the
            // history of the single attachment item.
            var histories = IsDeleteMode ? Engine.DataSource.Attachment.GetAttachmentsHistoryDeleted(CurrentConnectionID) : Engine.DataSource.Attachment.GetAttachmentHistory(CurrentConnectionID, attachmentItem.ID);

            foreach (var history in histories)
            {
                storeHistory.AppendValues(history, HistoryTypeValueToLabel(history.HistoryType), history.Title, history.FileName, history.CreationDate.ToString(FormatManager.GetDateTimeFormat()), history.ModifiedDate.ToString(FormatManager.GetDateTimeFormat()), history.Username, history.ModifiedLoggedUsername);
            }

            // Reapplies the current search to the new rows, then selects the first visible row if
            // there is one.
            storeFilter.Refilter();

            if (tvHistory.Model.GetIterFirst(out var iter))
            {
                tvHistory.Selection.SelectIter(iter);
            }
        }

        /// <summary>
        /// Maps the one-letter code case-insensitively, so "U" and "u" both give the update label;
        /// any other code returns null.
        /// </summary>
        private string HistoryTypeValueToLabel(string entityHistoryType)
        {
            switch (entityHistoryType.ToLower())
            {
                case "u":
                    return UIResources.lblUpdate;
                case "i":
                    return UIResources.lblInsert;
                case "d":
                    return UIResources.lblDelete;
                case "r":
                    return UIResources.lblResurrect;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each selected row's data is decrypted with the connection ID, turned back into an
        /// AttachmentItem and saved together with its deleted document.
        /// </summary>
        private void ResurrectAttachments()
        {
            UIManager.ShowWaitProgress(MsgResources.ResurrectingAttachments);

            var success = false;
            try
            {
                var source = Engine.DataSource;
                foreach (var attachmentHistory in CurrentAttachmentHistories)
                {
                    var security = Engine.SecurityProvider.Current;
                    var data = security.Decrypt(source, CurrentConnectionID, attachmentHistory.Data);
                    // A row that fails decryption is skipped without notice, and the run still
                    // counts as a success.
                    if (!security.IsDecrypted(data))
                    {
                        continue;
                    }

                    var attachmentItem = (AttachmentItem)SerializationManager.LoadObjectFromString(data, typeof(AttachmentItem));
                    // An exception ends the loop, but items saved before it stay saved.
                    source.Attachment.SaveAttachment(attachmentItem, source.Attachment.GetDeletedDocument(attachmentItem));
                }

                success = true;
            }
            catch (Exception ex)
            {
                success = false;
                LogManager.LogDebug(ex.Message);
                UIManager.ShowMessage(MsgResources.ThereWasAnErrorResurrectingTheAttachments);
            }
            finally
            {
                UIManager.HideWaitProgress();

                if (success)
                {
                    UIManager.ShowMessage(MsgResources.AttachmentsSuccessfullyResurrected);
                }

                RefreshData();
            }
        }

        /// <summary>
        /// Uses only the first selected row; SetControlStates enables revert only when exactly one
        /// row is selected.
        /// </summary>
        private void RevertAttachment()
        {
            UIManager.ShowWaitProgress(MsgResources.RevertingAttachment);

            var success = false;
            try
            {
                var histories = CurrentAttachmentHistories;
                if (histories.IsEmpty())
                {
                    // This early return and the one after a failed decryption leave success false,
                    // so no message appears, but finally still hides the progress and refreshes.
                    return;
                }

                var security = Engine.SecurityProvider.Current;
                var source = Engine.DataSource;
                var data = security.Decrypt(source, CurrentConnectionID, histories[0].Data);
                if (!security.IsDecrypted(data))
                {
                    return;
                }

                var attachmentItem = (AttachmentItem)SerializationManager.LoadObjectFromString(data, typeof(AttachmentItem));
                // Restores the attachment under its decrypted file name, using the attachment data
                // stored in the history row.
                source.Attachment.UpdateAttachment(attachmentItem, attachmentItem.Filename, histories[0].AttachmentData, string.Empty);

                success = true;
            }
            catch (Exception ex)
            {
                success = false;
                LogManager.LogDebug(ex.Message);
                UIManager.ShowMessage(MsgResources.ThereWasAnErrorRevertingTheAttachment);
            }
            finally
            {
                UIManager.HideWaitProgress();

                if (success)
                {
                    UIManager.ShowMessage(MsgResources.AttachmentSuccessfullyReverted);
                }

                RefreshData();
            }
        }

        /// <summary>
        /// For example, history mode with two rows selected enables compare and delete but not
        /// revert, while delete mode with three rows selected enables resurrect and delete.
        /// Delete-all depends on the unfiltered row count, not on the selection.
        /// </summary>
        private void SetControlStates()
        {
            var histories = CurrentAttachmentHistories;
            butRevert.Visible = mnuRevert.Visible = !IsDeleteMode;
            butRevert.Sensitive = mnuRevert.Sensitive = !IsDeleteMode && histories != null && histories.Length == 1;
            butResurrect.Visible = mnuResurrect.Visible = IsDeleteMode;
            butResurrect.Sensitive = mnuResurrect.Sensitive = IsDeleteMode && histories != null && histories.Length > 0;
            butCompare.Visible = mnuCompare.Visible = !IsDeleteMode;
            butCompare.Sensitive = mnuCompare.Sensitive = !IsDeleteMode && histories != null && histories.Length == 2;
            butDelete.Sensitive = mnuDelete.Sensitive = histories != null && histories.Length > 0;
            butDeleteAll.Sensitive = mnuDeleteAll.Sensitive = storeHistory.IterNChildren() > 0;

            if (histories.IsEmpty())
            {
                txtFileName.Text = string.Empty;
                txtUserName.Text = string.Empty;
                txtLoggedOnUserName.Text = string.Empty;
                txtAction.Text = string.Empty;
                txtCreatedOn.Text = string.Empty;
                txtModifiedOn.Text = string.Empty;
            }
            else
            {
                // The detail fields always describe the first selected row.
                txtFileName.Text = histories[0].FileName;
                txtUserName.Text = histories[0].ModifiedUsername;
                txtLoggedOnUserName.Text = histories[0].ModifiedLoggedUsername;
                txtAction.Text = histories[0].HistoryTypeDescription;
                txtCreatedOn.Text = histories[0].CreationDate.ToString(FormatManager.GetDateTimeFormat());
                txtModifiedOn.Text = histories[0].ModifiedDate.ToString(FormatManager.GetDateTimeFormat());
            }
        }

        private void OnTxtSearchChanged(object sender, EventArgs e)
        {
            // Reruns the visible function on every row for each change to the search text.
            storeFilter.Refilter();
        }

        #endregion

        #endregion

        #region UIElements

        /// <summary>
        /// Column in storeHistory that holds the entity object; the columns after it hold display
        /// text.
        /// </summary>
        private const int ATTACHMENTHISTORYENTITY = 0;

#pragma warning disable 649
        [UI] private readonly Button butCompare;
        [UI] private readonly Button butResurrect;
        [UI] private readonly Button butRevert;
        [UI] private readonly Button butDelete;
        [UI] private readonly Button butDeleteAll;
        [UI] private readonly Entry txtFileName;
        [UI] private readonly Entry txtUserName;
        [UI] private readonly Entry txtLoggedOnUserName;
        [UI] private readonly Entry txtAction;
        [UI] private readonly Entry txtCreatedOn;
        [UI] private readonly Entry txtModifiedOn;
        [UI] private readonly ListStore storeHistory;
        [UI] private readonly Menu mnuRightClick;
        [UI] private readonly MenuItem mnuCompare;
        [UI] private readonly MenuItem mnuResurrect;
        [UI] private readonly MenuItem mnuRevert;
        [UI] private readonly MenuItem mnuDelete;
        [UI] private readonly MenuItem mnuDeleteAll;
        [UI] private readonly SearchEntry txtSearch;
        [UI] private readonly TreeModelFilter storeFilter;
        [UI] private readonly TreeView tvHistory;
#pragma warning restore 649

        /// <summary>
        /// Supplies the connection and attachment IDs when the dialog is not in delete mode.
        /// </summary>
        private readonly AttachmentItem attachmentItem;
        /// <summary>
        /// A non-null value switches the dialog into delete mode.
        /// </summary>
        private readonly Connection connection;
        private readonly Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource;

        #endregion
    }
}
