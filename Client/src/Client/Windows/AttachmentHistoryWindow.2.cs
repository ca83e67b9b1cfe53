/*
 * Shows a modal dialog listing attachment history records in a searchable tree view and acts on
 * the selected records. There are two modes: when a connection is given, it lists deleted
 * attachment history and offers Resurrect; otherwise it lists one attachment's history and offers
 * Compare and Revert. Each row holds the history entity in column 0 beside its display text, and a
 * filter model hides rows that do not match the search box. Changing the selection drives
 * SetControlStates, which enables buttons and menu items and fills the detail fields. Every
 * delete, resurrect or revert action shows a wait indicator, reports the outcome, then calls
 * RefreshData to reload the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Settings;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class AttachmentHistoryWindow : BaseModalDialog
    {
        #region Constants
        /// <summary>
        /// Column of storeHistory that holds the AttachmentHistoryEntity object; the filter, the
        /// selection and the delete code all read the entity from here.
        /// </summary>
        private const int ATTACHMENTHISTORYENTITY = 0;
        #endregion

        #region Fields / Properties
        [Builder.Object]
        private readonly Button butCompare;

        [Builder.Object]
        private readonly Button butResurrect;

        [Builder.Object]
        private readonly Button butRevert;

        [Builder.Object]
        private readonly Button butDelete;

        [Builder.Object]
        private readonly Button butDeleteAll;

        [Builder.Object]
        private readonly Entry txtFileName;

        [Builder.Object]
        private readonly Entry txtUserName;

        [Builder.Object]
        private readonly Entry txtLoggedOnUserName;

        [Builder.Object]
        private readonly Entry txtAction;

        [Builder.Object]
        private readonly Entry txtCreatedOn;

        [Builder.Object]
        private readonly Entry txtModifiedOn;

        [Builder.Object]
        private readonly ListStore storeHistory;

        [Builder.Object]
        private readonly Menu mnuRightClick;

        [Builder.Object]
        private readonly MenuItem mnuCompare;

        [Builder.Object]
        private readonly MenuItem mnuResurrect;

        [Builder.Object]
        private readonly MenuItem mnuRevert;

        [Builder.Object]
        private readonly MenuItem mnuDelete;

        [Builder.Object]
        private readonly MenuItem mnuDeleteAll;

        [Builder.Object]
        private readonly SearchEntry txtSearch;

        [Builder.Object]
        private readonly TreeModelFilter storeFilter;

        [Builder.Object]
        private readonly TreeView tvHistory;

        /// <summary>
        /// Supplies the connection and attachment IDs when no connection is given.
        /// </summary>
        private readonly AttachmentItem attachmentItem;
        private readonly Connection connection;
        /// <summary>
        /// Captured from the current UI engine at construction; its security provider decrypts
        /// history data for Resurrect and Revert.
        /// </summary>
        private readonly BaseConnectionDataSource dataSource;
        #endregion

        public AttachmentHistoryWindow(Connection connection) : this(connection, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/AttachmentHistoryWindow.cs"))
        {
        }

        private AttachmentHistoryWindow(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("AttachmentHistoryWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            BuilderHelper.Translate(this.mnuRightClick);

            this.dataSource = EngineCurrencyManager.CurrentUIEngine.DataSource;

            this.connection = connection;

            // An empty search shows every row; otherwise a row is shown when the lowercased text
            // is contained in any of five entity fields, e.g. "Report" becomes "report" and
            // matches FileName "q1-report.pdf". Rows with no entity in column 0 are hidden.
            this.storeFilter.VisibleFunc = (model, iter) =>
            {
                var searchWord = this.txtSearch.Text.ToLowerInvariant();
                if (string.IsNullOrEmpty(searchWord))
                    return true;

                if (!(model.GetValue(iter, ATTACHMENTHISTORYENTITY) is AttachmentHistoryEntity entity))
                    return false;

                return entity.FileName.ToLowerInvariant().Contains(searchWord)
                       || entity.Title.ToLowerInvariant().Contains(searchWord)
                       || entity.ModifiedUsername.ToLowerInvariant().Contains(searchWord)
                       || entity.ModifiedLoggedUsername.ToLowerInvariant().Contains(searchWord)
                       || entity.HistoryTypeDescription.ToLowerInvariant().Contains(searchWord);
            };

            // The list is loaded before the control states are computed, so the states reflect the
            // rows and the first-row selection.
            RefreshData();
            SetControlStates();
        }

        /// <summary>
        /// Collects the entities behind the selected rows through the model returned by the
        /// selection; paths that no longer resolve are skipped. The 'as' cast yields null for a
        /// non-entity value, which is why callers check items for null.
        /// </summary>
        private AttachmentHistoryEntity[] CurrentAttachmentHistories
        {
            get
            {
                var histories = new List<AttachmentHistoryEntity>();

                foreach (var path in this.tvHistory.Selection.GetSelectedRows(out var model))
                {
                    if (!model.GetIter(out var iter, path))
                        continue;

                    histories.Add(model.GetValue(iter, ATTACHMENTHISTORYENTITY) as AttachmentHistoryEntity);
                }

                return histories.ToArray();
            }
        }

        /// <summary>
        /// Prefers the connection's ID and falls back to the attachment item's connection ID.
        /// </summary>
        private Guid CurrentConnectionID => this.connection?.ID ?? this.attachmentItem.ConnectionID;

        /// <summary>
        /// Delete mode depends only on whether a connection was given; it switches the list source,
        /// the delete calls and which buttons are shown.
        /// </summary>
        private bool IsDeleteMode => this.connection != null;

        private void OnButCancel(object sender, EventArgs args)
        {
            // Closing responds Accept rather than Cancel.
            this.Respond(ResponseType.Accept);
            this.Hide();
        }

        private void OnButCompare(object sender, EventArgs e)
        {
            this.CompareAttachments();
        }

        private void OnButDelete(object sender, EventArgs e)
        {
            this.DeleteAttachments();
        }

        private void OnButDeleteAll(object sender, EventArgs e)
        {
            this.DeleteAttachments(true);
        }

        private void OnButRessurect(object sender, EventArgs e)
        {
            this.ResurrectAttachments();
        }

        private void OnButRevert(object sender, EventArgs e)
        {
            this.RevertAttachment();
        }

        /// <summary>
        /// Works only with exactly two selected records. Each side is titled with its file name and
        /// modified date, the two Data values go to DiffPlexHelper with the HTML template resource,
        /// and the resulting file URI is opened in the compare view.
        /// </summary>
        private void CompareAttachments()
        {
            var attachments = this.CurrentAttachmentHistories.ToList();

            if (attachments.IsEmpty() || attachments.Count != 2)
                return;

            var a = attachments[0];
            if (a is null)
                return;

            var b = attachments[1];
            if (b is null)
                return;

            var contentA = a.Data;
            var contentB = b.Data;

            var title1 = a.FileName + " - " + a.ModifiedDate.ToString(FormatManager.GetDateTimeFormat());
            var title2 = b.FileName + " - " + b.ModifiedDate.ToString(FormatManager.GetDateTimeFormat());

            var outputFileUri = DiffPlexHelper.GenerateDiffHtml(title1, contentA, title2, contentB, ManifestManager.GetText("Daldevel.RemoteDesktopManager.Resources.Html.DiffPlex.htm"));

            UIService.ShowCompareView(outputFileUri);
        }

        /// <summary>
        /// Returns false for an empty list. In delete mode it calls DeleteAllAttachmentHistory for
        /// the AttachmentID of every row; in both modes it then calls it for the first row's
        /// AttachmentID, since outside delete mode the list is loaded for one attachment item. It
        /// reads storeHistory, not the filter, so rows hidden by the search are included.
        /// </summary>
        private bool DeleteAllAttachments()
        {
            if (this.storeHistory.IterNChildren() < 1)
                return false;

            if (this.IsDeleteMode)
            {
                // Returning false from the Foreach callback tells GTK to go on to the next row, so
                // every row is visited.
                this.storeHistory.Foreach((model, path, iter) =>
                {
                    if (!(model.GetValue(iter, ATTACHMENTHISTORYENTITY) is AttachmentHistoryEntity entity))
                        return false;

                    ConnectionManager.DataSource.Attachment.DeleteAllAttachmentHistory(this.CurrentConnectionID, entity.AttachmentID);

                    return false;
                });
            }

            this.storeHistory.GetIterFirst(out var firstIter);
            if (!(this.storeHistory.GetValue(firstIter, ATTACHMENTHISTORYENTITY) is AttachmentHistoryEntity firstEntity))
                return false;

            ConnectionManager.DataSource.Attachment.DeleteAllAttachmentHistory(this.CurrentConnectionID, firstEntity.AttachmentID);

            return true;
        }
        
        /// <summary>
        /// The wait indicator is shown before the try so finally always hides it. An exception is
        /// logged and reported, and leaves successful false; the success message appears only when
        /// the helper returned true, and the list is reloaded in every case.
        /// </summary>
        private void DeleteAttachments(bool deleteAll = false)
        {
            UIManager.ShowWaitProgress(MsgResources.DeletingAttachmentsHistory);

            var successful = false;

            try
            {
                if (deleteAll)
                    successful = DeleteAllAttachments();
                else
                    successful = DeleteSelectedAttachments();
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex.Message, DebugLevel.Error);
                UIManager.ShowMessage(MsgResources.ThereWasAnErrorDeletingTheAttachments);
            }
            finally
            {
                UIManager.HideWaitProgress();

                if (successful)
                    UIManager.ShowMessage(MsgResources.AttachmentsSuccessfullyDeleted);

                this.RefreshData();
            }
        }

        /// <summary>
        /// Returns false with nothing selected. In delete mode each selected record removes all
        /// history of its AttachmentID; otherwise only that single history record is removed by its
        /// own ID.
        /// </summary>
        private bool DeleteSelectedAttachments()
        {
            var selectedHistories = this.CurrentAttachmentHistories;
            if (selectedHistories.IsEmpty())
                return false;

            foreach (var attachment in selectedHistories)
            {
                if (this.IsDeleteMode)
                    ConnectionManager.DataSource.Attachment.DeleteAllAttachmentHistory(this.CurrentConnectionID, attachment.AttachmentID);
                else
                    ConnectionManager.DataSource.Attachment.DeleteAttachmentHistory(attachment.ID);
            }

            return true;
        }

        /// <summary>
        /// Only the right mouse button (button 3) opens the context menu, whatever is selected.
        /// </summary>
        private void OnButtonReleased(object sender, ButtonReleaseEventArgs args)
        {
            if (args.Event.Button != 3)
                return;

            this.mnuRightClick.Popup();
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            this.SetControlStates();
        }

        private void OnMnuCompare(object sender, EventArgs args)
        {
            this.CompareAttachments();
        }

        private void OnMnuDelete(object sender, EventArgs args)
        {
            this.DeleteAttachments();
        }

        private void OnMnuDeleteAll(object sender, EventArgs args)
        {
            this.DeleteAttachments(true);
        }

        private void OnMnuResurrect(object sender, EventArgs args)
        {
            this.ResurrectAttachments();
        }

        private void OnMnuRevert(object sender, EventArgs args)
        {
            this.RevertAttachment();
        }

        /// <summary>
        /// Clears and reloads the store: deleted-attachment history for the connection in delete
        /// mode, otherwise the history of the attachment item. Columns after the entity are action
        /// label, title, file name, creation date, modified date, user name and logged-on user
        /// name.
        /// </summary>
        private void RefreshData()
        {
            this.storeHistory.Clear();

            var histories = this.IsDeleteMode ? ConnectionManager.DataSource.Attachment.GetAttachmentsHistoryDeleted(this.CurrentConnectionID)
                                              : ConnectionManager.DataSource.Attachment.GetAttachmentHistory(this.CurrentConnectionID, this.attachmentItem.ID);

            foreach (var history in histories)
            {
                this.storeHistory.AppendValues(history, HistoryTypeValueToLabel(history.HistoryType), history.Title, history.FileName, history.CreationDate.ToString(FormatManager.GetDateTimeFormat())
                    , history.ModifiedDate.ToString(FormatManager.GetDateTimeFormat()), history.Username, history.ModifiedLoggedUsername);
            }

            // Re-applies the current search to the fresh rows, then selects the first visible row,
            // if any.
            this.storeFilter.Refilter();

            if (this.tvHistory.Model.GetIterFirst(out var iter))
                this.tvHistory.Selection.SelectIter(iter);
        }

        /// <summary>
        /// Maps the one-letter history code, ignoring case (e.g. "U" gives lblUpdate), to its
        /// label; any other code yields null, which leaves the action column empty.
        /// </summary>
        private string HistoryTypeValueToLabel(string entityHistoryType)
        {
            switch (entityHistoryType.ToLower())
            {
                case "u" :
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
        /// For each selected record, decrypts its Data with the connection ID, deserializes the
        /// JSON into an AttachmentItem, fetches the deleted document data and saves the attachment
        /// again. Records that fail to decrypt are skipped without notice, so the success message
        /// appears even when every record was skipped or none was selected.
        /// </summary>
        private void ResurrectAttachments()
        {
            UIManager.ShowWaitProgress(MsgResources.ResurrectingAttachments);

            var successful = false;

            try
            {
                var securityProvider = this.dataSource.Engine.SecurityProvider.Current;

                foreach (var history in this.CurrentAttachmentHistories)
                {
                    var json = securityProvider.Decrypt(ConnectionManager.DataSource, this.CurrentConnectionID, history.Data);
                    if (!securityProvider.IsDecrypted(json))
                        continue;

                    var currentAttachment = (AttachmentItem)SerializationManager.LoadObjectFromString(json, typeof(AttachmentItem));

                    var docData = ConnectionManager.DataSource.Attachment.GetDeletedDocument(currentAttachment);

                    ConnectionManager.DataSource.Attachment.SaveAttachment(currentAttachment, docData);
                }

                successful = true;
            }
            catch (Exception ex)
            {
                successful = false;
                LogManager.LogDebug(ex.Message, DebugLevel.Error);
                UIManager.ShowMessage(MsgResources.ThereWasAnErrorResurrectingTheAttachments);
            }
            finally
            {
                UIManager.HideWaitProgress();

                if (successful)
                    UIManager.ShowMessage(MsgResources.AttachmentsSuccessfullyResurrected);

                this.RefreshData();
            }
        }

        /// <summary>
        /// Restores only the first selected record: its Data is decrypted into an AttachmentItem
        /// and updated with the record's AttachmentData. The early returns inside try still run
        /// finally, which hides the indicator and reloads the list, but shows no success message.
        /// </summary>
        private void RevertAttachment()
        {
            UIManager.ShowWaitProgress(MsgResources.RevertingAttachment);

            var successful = false;

            try
            {
                var selectedHistories = this.CurrentAttachmentHistories;
                if (selectedHistories.IsEmpty())
                    return;

                var securityProvider = this.dataSource.Engine.SecurityProvider.Current;

                var attachmentHistoryItemJson = securityProvider.Decrypt(ConnectionManager.DataSource, this.CurrentConnectionID, selectedHistories[0].Data);
                if (!securityProvider.IsDecrypted(attachmentHistoryItemJson))
                    return;

                var currentAttachment = (AttachmentItem)SerializationManager.LoadObjectFromString(attachmentHistoryItemJson, typeof(AttachmentItem));

                ConnectionManager.DataSource.Attachment.UpdateAttachment(currentAttachment, currentAttachment.Filename, selectedHistories[0].AttachmentData, string.Empty);

                successful = true;
            }
            catch (Exception ex)
            {
                successful = false;
                LogManager.LogDebug(ex.Message, DebugLevel.Error);
                UIManager.ShowMessage(MsgResources.ThereWasAnErrorRevertingTheAttachment);
            }
            finally
            {
                UIManager.HideWaitProgress();

                if (successful)
                    UIManager.ShowMessage(MsgResources.AttachmentSuccessfullyReverted);

                this.RefreshData();
            }
        }

        /// <summary>
        /// Revert and Compare are shown only outside delete mode, Resurrect only in it. Revert
        /// needs exactly one selected record, Compare exactly two, Resurrect and Delete at least
        /// one. For example, two selected records outside delete mode enable Compare and disable
        /// Revert. The detail fields show the first selected record or are cleared.
        /// </summary>
        private void SetControlStates()
        {
            var histories = this.CurrentAttachmentHistories;

            this.butRevert.Visible = this.mnuRevert.Visible = !this.IsDeleteMode;
            this.butRevert.Sensitive = this.mnuRevert.Sensitive = !this.IsDeleteMode && histories != null && histories.Length == 1;

            this.butResurrect.Visible = this.mnuResurrect.Visible = this.IsDeleteMode;
            this.butResurrect.Sensitive = this.mnuResurrect.Sensitive = this.IsDeleteMode && histories != null && histories.Length > 0;

            this.butCompare.Visible = this.mnuCompare.Visible = !this.IsDeleteMode;
            this.butCompare.Sensitive = this.mnuCompare.Sensitive = !this.IsDeleteMode && histories != null && histories.Length == 2;

            this.butDelete.Sensitive = this.mnuDelete.Sensitive = histories != null && histories.Length > 0;
            // Counts storeHistory rather than the filter, so Delete All stays enabled even when
            // the search hides every row.
            this.butDeleteAll.Sensitive = this.mnuDeleteAll.Sensitive = this.storeHistory.IterNChildren() > 0;

            if (histories.IsEmpty())
            {
                this.txtFileName.Text = string.Empty;
                this.txtUserName.Text = string.Empty;
                this.txtLoggedOnUserName.Text = string.Empty;
                this.txtAction.Text = string.Empty;
                this.txtCreatedOn.Text = string.Empty;
                this.txtModifiedOn.Text = string.Empty;
                return;
            }

            this.txtFileName.Text = histories[0].FileName;
            this.txtUserName.Text = histories[0].ModifiedUsername;
            this.txtLoggedOnUserName.Text = histories[0].ModifiedLoggedUsername;
            this.txtAction.Text = histories[0].HistoryTypeDescription;
            this.txtCreatedOn.Text = histories[0].CreationDate.ToString(FormatManager.GetDateTimeFormat());
            this.txtModifiedOn.Text = histories[0].ModifiedDate.ToString(FormatManager.GetDateTimeFormat());
        }

        private void OnTxtSearchChanged(object sender, EventArgs e)
        {
            // The filter's VisibleFunc reads txtSearch on each call, so refiltering on every
            // change is enough to apply the new text.
            storeFilter.Refilter();
        }
    }
}
