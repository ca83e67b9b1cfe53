/*
 * Shows the stored history records of remote-connection file attachments in a dialog and acts on
 * the selected records. A Connection-built controller lists the deleted attachments of that entry,
 * which can be resurrected or deleted. An attachment-built controller lists that attachment's own
 * records, which can be compared, reverted or deleted. UpdateUI reloads the records from the data
 * source into the array controller, applying the search text, and then runs OnChangeSelection.
 * OnChangeSelection enables the buttons and fills the Key-Value Observing (KVO) detail properties
 * that the nib binds to. Every action shows a wait indicator and reports its outcome, then ends by
 * calling UpdateUI again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Exceptions;
using Client.Scaffolds;
using static Daldevel.RemoteDesktopManager.AttachmentViewController;

namespace Client
{
    [Register("AttachmentViewHistoryViewController")]
    public partial class AttachmentViewHistoryViewController : BaseViewController, INSMenuDelegate
    {
        /// <summary>
        /// Exactly one of these two is set, depending on which public constructor ran. A non-null
        /// _connection is what puts the controller in connection mode.
        /// </summary>
        private readonly AttachmentItemModel _attachment;
        private readonly Connection _connection;

        /// <summary>
        /// These buttons are built in code rather than in the nib. AwakeFromNib configures them,
        /// and AdditionalDialogControls hands them to the dialog.
        /// </summary>
        private readonly NSButton compareHistoryButton = new NSButton();
        private readonly NSButton deleteAllButton = new NSButton();
        private readonly NSButton deleteHistoryButton = new NSButton();
        private readonly NSButton resurrectHistoryButton = new NSButton();
        private readonly NSButton revertHistoryButton = new NSButton();

        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            // The mode decides which buttons the dialog gets. Compare and revert only make sense
            // for one attachment's records, and resurrect only for deleted attachments.
            get
            {
                if(!IsConnectionAttachment)
				{
                    return new NSButton[] { compareHistoryButton, revertHistoryButton, deleteHistoryButton, deleteAllButton };
				}
                else
				{
                    return new NSButton[] { resurrectHistoryButton, deleteHistoryButton, deleteAllButton };
				}

            }
        }
        public AttachmentHistoryEntityModel[] CurrentAttachmentHistories
        {
            // When nothing is selected this returns null, never an empty array, so callers test
            // for null. An object that is not an AttachmentHistoryEntityModel becomes a null entry
            // because of the as cast.
            get
            {
                if (historyArrayController.SelectedObjects.Length > 0)
				{
                    return (from object cur in historyArrayController.SelectedObjects select cur as AttachmentHistoryEntityModel).ToArray();
				}
                return null;
            }
        }
        public AttachmentViewHistoryView View => (AttachmentViewHistoryView)base.View;

        /// <summary>
        /// The handle and coder constructors leave both _connection and _attachment null, so
        /// ConnectionId cannot resolve until one of them is set.
        /// </summary>
        public AttachmentViewHistoryViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AttachmentViewHistoryViewController(NSCoder coder) : base(coder)
        {
        }

        public AttachmentViewHistoryViewController(Connection connection) : base(UIResources.AttachmentViewHistoryViewController, NSBundle.MainBundle)
        {
            _connection = connection;
        }

        public AttachmentViewHistoryViewController(AttachmentItemModel attachment) : base(UIResources.AttachmentViewHistoryViewController, NSBundle.MainBundle)
		{
            _attachment = attachment;
		}

        /// <summary>
        /// If there is no selection, the null-propagated Length is null and the comparison gives
        /// false. The binding then reads false rather than failing.
        /// </summary>
        [Export("canCompare")]
        private bool CanCompare => CurrentAttachmentHistories?.Length == 2;

        [Export("canRevert")]
        private bool CanRevert => CurrentAttachmentHistories?.Length == 1;

        /// <summary>
        /// In attachment mode the id comes from the attachment item itself. The data source calls
        /// and decryption below are keyed by this id.
        /// </summary>
        private Guid ConnectionId => _connection?.ID ?? _attachment.AttachmentItem.ConnectionID;

        /// <summary>
        /// This is exported for bindings and has the same value as IsConnectionAttachment.
        /// </summary>
        [Export("isDelete")]
        private bool IsDelete => IsConnectionAttachment;
        bool IsConnectionAttachment => _connection != null;

        private string _searchValue = string.Empty;
        /// <summary>
        /// The setter raises the KVO change notifications so bound views update. It then reloads
        /// the list, so each change of the search text queries the data source again.
        /// </summary>
        [Export("searchValue")]
        private string SearchValue
        {
            get { return _searchValue; }
            set
            {
                WillChangeValue("searchValue");
                _searchValue = value;
                DidChangeValue("searchValue");
                UpdateUI();
            }
        }


        [Export("selected")]
        private bool Selected => CurrentAttachmentHistories != null;
        
        /// <summary>
        /// This holds the full result of the last UpdateUI before the search filter is applied.
        /// Delete-all works on this list, so it also covers records the search currently hides.
        /// </summary>
        private SortableBindingList<AttachmentHistoryEntity> _histories;
        /// <summary>
        /// This is taken in AwakeFromNib and used only to reach the engine's security provider for
        /// decryption.
        /// </summary>
        private BaseConnectionDataSource _ds;
        private string _action;
        private string _createdOn;
        private string _dataSourceUser;
        private string _filename;
        private string _modifiedOn;
        private string _username;

        /// <summary>
        /// The selected* properties below show the first selected record in the detail area. Each
        /// setter brackets the change with Will/DidChangeValue so the bound fields refresh.
        /// </summary>
        [Export("selectedAction")]
        private string Action
        {
            get { return _action; }
            set
            {
                WillChangeValue("selectedAction");
                _action = value;
                DidChangeValue("selectedAction");
            }
        }

        [Export("selectedCreatedOn")]
        private string CreatedOn
        {
            get { return _createdOn; }
            set
            {
                WillChangeValue("selectedCreatedOn");
                _createdOn = value;
                DidChangeValue("selectedCreatedOn");
            }
        }

        [Export("selectedDataSourceUser")]
        private string DataSourceUser
        {
            get { return _dataSourceUser; }
            set
            {
                WillChangeValue("selectedDataSourceUser");
                _dataSourceUser = value;
                DidChangeValue("selectedDataSourceUser");
            }
        }

        [Export("selectedFilename")]
        private string Filename
        {
            get { return _filename; }
            set
            {
                WillChangeValue("selectedFilename");
                _filename = value;
                DidChangeValue("selectedFilename");
            }
        }

        [Export("selectedModifiedOn")]
        private string ModifiedOn
        {
            get { return _modifiedOn; }
            set
            {
                WillChangeValue("selectedModifiedOn");
                _modifiedOn = value;
                DidChangeValue("selectedModifiedOn");
            }
        }

        [Export("selectedUsername")]
        private string Username
        {
            get { return _username; }
            set
            {
                WillChangeValue("selectedUsername");
                _username = value;
                DidChangeValue("selectedUsername");
            }
        }

        public override void AwakeFromNib()
        {
            // The button setup, the selection observer and the first UpdateUI all run here, once
            // the nib outlets exist.
            base.AwakeFromNib();

            headerView.Title = UIResources.FrmAttachmentViewHistory_WizardTitle;

            _ds = EngineCurrencyManager.CurrentUIEngine.DataSource;


            // The dialog only displays records, so OK is relabelled Close and Cancel is hidden. If
            // there is no host, this step is skipped.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.butClose;
                DialogHost.CancelButton.Hidden = true;
            }


            // Each button gets the same rounded push-button look and is wired to an Activated
            // handler that calls the same routine as its context-menu action.
            resurrectHistoryButton.Title = UIResources.butResurrect;
            resurrectHistoryButton.BezelStyle = NSBezelStyle.Rounded;
            resurrectHistoryButton.Bordered = true;
            resurrectHistoryButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            resurrectHistoryButton.SetButtonType(NSButtonType.MomentaryPushIn);
            resurrectHistoryButton.Activated += ResurrectHistory_Action;

            deleteHistoryButton.Title = UIResources.butDelete;
            deleteHistoryButton.BezelStyle = NSBezelStyle.Rounded;
            deleteHistoryButton.Bordered = true;
            deleteHistoryButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            deleteHistoryButton.SetButtonType(NSButtonType.MomentaryPushIn);
            deleteHistoryButton.Activated += DeleteHistory_Action;

            deleteAllButton.Title = UIResources.butDeleteAll;
            deleteAllButton.BezelStyle = NSBezelStyle.Rounded;
            deleteAllButton.Bordered = true;
            deleteAllButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            deleteAllButton.SetButtonType(NSButtonType.MomentaryPushIn);
            deleteAllButton.Activated += DeleteAll_Action;

            compareHistoryButton.Title = UIResources.butCompare;
            compareHistoryButton.BezelStyle = NSBezelStyle.Rounded;
            compareHistoryButton.Bordered = true;
            compareHistoryButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            compareHistoryButton.SetButtonType(NSButtonType.MomentaryPushIn);
            compareHistoryButton.Activated += CompareMenu_Action;

            revertHistoryButton.Title = UIResources.butRevert;
            revertHistoryButton.BezelStyle = NSBezelStyle.Rounded;
            revertHistoryButton.Bordered = true;
            revertHistoryButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            revertHistoryButton.SetButtonType(NSButtonType.MomentaryPushIn);
            revertHistoryButton.Activated += RevertHistory_Action;

            // Any change to the table selection, whether by the user or by a reload, runs
            // OnChangeSelection.
            ObservingHandler.StartObserving(historyArrayController, "selectedObjects", NSKeyValueObservingOptions.New, OnChangeSelection);
            // Rows are sorted by ModifiedDate ascending.
            historyArrayController.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("ModifiedDate", true) };

            // The first load happens here and also sets the initial button states.
            UpdateUI();
		}

        public void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
        {
        }

        [Export("menuWillOpen:")]
        public void MenuWillOpen(NSMenu menu)
        {
            // ClickedRow is negative when the right-click was not on a row, so the selection is
            // left alone.
            if (historyTableView.ClickedRow < 0) { return; }
            foreach (var row in historyTableView.SelectedRows)
            {
                // A right-click inside an existing selection keeps every selected row, so the menu
                // command acts on all of them.
                if ((int)row == historyTableView.ClickedRow) { return; }
            }
            // A right-click outside the selection makes the clicked row the only selection before
            // the menu acts.
            historyArrayController.SelectionIndexes = new NSIndexSet(historyTableView.ClickedRow);
        }

        /// <summary>
        /// The nib menu actions and the button handlers lead to the same routines.
        /// </summary>
        partial void CompareMenu(NSObject sender)
        {
            Compare();
        }

        partial void DeleteAllMenu(NSObject sender)
        {
            DeleteHistory(true);
        }

        partial void DeleteMenu(NSObject sender)
        {
            DeleteHistory(false);
        }

        partial void ResurrectMenu(NSObject sender)
        {
            ResurrectHistory();
        }

        partial void RevertMenu(NSObject sender)
        {
            RevertHistory();
        }

        private void CompareMenu_Action(object sender, EventArgs e)
        {
            Compare();
        }

        private void Compare()
        {
            // Compare works on exactly two records and does nothing with any other count.
            if (historyArrayController.SelectedObjects.Length != 2)
                return;

            // The pair is sorted by ModifiedDate, so the one that sorts first is the old side and
            // the other is the new side.
            var histories = historyArrayController.SelectedObjects.Cast<AttachmentHistoryEntityModel>().OrderBy(s => s.ModifiedDate).ToList();
            var old = histories[0];
            if (old == null)
                return;

            var new0 = histories[1];
            if (new0 == null)
                return;

            // The Data values go into the diff exactly as they are stored.
            var oldText = old.Data;
            var newText = new0.Data;

            var oldTitle = $"{old.FileName} - {old.ModifiedDate}";
            var newTitle = $"{new0.FileName} - {new0.ModifiedDate}";
            // The helper builds an HTML page with both titled texts and the HtmlEdit.js resource,
            // and ShowCompareView displays it.
            var htmlCode = DiffPlexHelper.GenerateDiffHtml(oldTitle, oldText, newTitle, newText, ManifestManager.GetText("HtmlEdit.js"));

            var result = UIService.ShowCompareView(htmlCode);
        }

        private void DeleteAll_Action(object sender, EventArgs e)
        {
            DeleteHistory(true);
        }

        private void DeleteHistory_Action(object sender, EventArgs e)
        {
            DeleteHistory();
        }

        /// <summary>
        /// This returns false when there is nothing loaded, so DeleteHistory shows no success
        /// message.
        /// </summary>
        private bool DeleteAllHistoryItems()
        {
            if (_histories is null || _histories.Count < 1) return false;

            // In connection mode each listed record may belong to a different deleted attachment,
            // so every record's attachment has its history cleared. An attachment that appears
            // twice is cleared twice.
            if (_connection is object)
            { 
                foreach(var attachmentHistoryEntity in _histories)
				{
                    ConnectionManager.DataSource.Attachment
                        .DeleteAllAttachmentHistory(ConnectionId, attachmentHistoryEntity.AttachmentID);
                }
                return true;
            }
            // In attachment mode every record belongs to the same attachment, so the first
            // record's AttachmentID is enough for one call.
            ConnectionManager.DataSource.Attachment
                .DeleteAllAttachmentHistory(ConnectionId, _histories[0].AttachmentID);
            return true;
        }

        private void DeleteHistory(bool isDeleteAll = false)
        {
            // On every path the finally block hides this indicator and reloads the list. The
            // success message only appears when a delete step returned true, and the error message
            // only appears on an exception.
            UIService.ShowWaitProgress(MsgResources.DeletingAttachmentsHistory);

            bool done = false;

            try
            {
                if (isDeleteAll)
                {
                    done = DeleteAllHistoryItems();
                }
                else
				{
                    // This is also reached by the Delete button when the argument is left at its
                    // default of false.
                    done = DeleteSelectedHistoryItems();
				}
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex.Message);
                UIService.ShowMessage(MsgResources.ThereWasAnErrorDeletingTheAttachments);
            }
            finally
            {
                UIService.HideWaitProgress();

                if (done)
                {
                    UIService.ShowMessage(MsgResources.AttachmentsSuccessfullyDeleted);
                }

                UpdateUI();
            }
        }

        private bool DeleteSelectedHistoryItems()
        {
            if (CurrentAttachmentHistories is null || CurrentAttachmentHistories.Length < 1) return false;

            foreach (var cur in CurrentAttachmentHistories)
            {
                // In connection mode, deleting a selected record removes the whole history of that
                // record's attachment. For example, selecting one of three records of the same
                // attachment clears all three.
                if (_connection != null)
                {
                    ConnectionManager.DataSource.Attachment
                        .DeleteAllAttachmentHistory(ConnectionId, cur.AttachmentHistoryEntity.AttachmentID);
                }
                else
                {
                    // In attachment mode only the selected record is deleted, by its own ID.
                    ConnectionManager.DataSource.Attachment
                        .DeleteAttachmentHistory(cur.ID);
                }
            }
            return true;
        }

        private void ResurrectHistory_Action(object sender, EventArgs e)
        {
            ResurrectHistory();
        }

        private void ResurrectHistory()
        {
            // The caller must have a selection; the Resurrect button is enabled only when one
            // exists.
            UIService.ShowWaitProgress(MsgResources.ResurrectingAttachments);
            bool done = false;

            try
            {
                var provider = this._ds.Engine.SecurityProvider;

                foreach(var currentAttachment in CurrentAttachmentHistories)
				{
                    // The stored Data is decrypted with the data source and connection id. A
                    // record that does not decrypt is skipped without error, and done is still
                    // set.
                    var data = provider.Decrypt(ConnectionManager.DataSource, ConnectionId, currentAttachment.Data);
                    if (provider.IsDecrypted(data))
                    {
                        // The decrypted text is deserialized back into an AttachmentItem. It is
                        // then saved again under its own file name, together with the document
                        // that GetDeletedDocument returns for it.
                        var item = (AttachmentItem)SerializationManager.LoadObjectFromString(data, typeof(AttachmentItem), false);
                        ConnectionManager.DataSource.Attachment.SaveAttachment(item, item.Filename, ConnectionManager.DataSource.Attachment.GetDeletedDocument(item));
                    }
                }
                done = true;
            }
            catch(Exception ex)
            {
                done = false;
                LogManager.LogDebug(ex.Message);
                UIService.ShowMessage(MsgResources.ThereWasAnErrorResurrectingTheAttachments);
            }
            finally
            {
                UIService.HideWaitProgress();

                if (done)
                {
                    UIService.ShowMessage(MsgResources.AttachmentsSuccessfullyResurrected);
                }

                UpdateUI();
            }
        }

        private void RevertHistory_Action(object sender, EventArgs e)
        {
            RevertHistory();
        }

        private void RevertHistory()
        {
            UIService.ShowWaitProgress(MsgResources.RevertingAttachment);
            bool done = false;

            try
            {
                // A return inside try still runs finally. The indicator is hidden and the list
                // reloads, but done stays false, so no message is shown.
                if (CurrentAttachmentHistories == null)
                    return;

                if (CurrentAttachmentHistories.Length != 1)
                {
                    return;
                }

                var provider = this._ds.Engine.SecurityProvider;
                // Only one record is reverted. If its Data does not decrypt, the attachment is
                // left unchanged.
                var data = provider.Decrypt(ConnectionManager.DataSource, ConnectionId, CurrentAttachmentHistories[0].Data);
                if (!provider.IsDecrypted(data))
                {
                    return;
                }

                var item = (AttachmentItem)SerializationManager.LoadObjectFromString(data, typeof(AttachmentItem), false);
                // The attachment is rebuilt from the decrypted item and updated with the record's
                // raw AttachmentData.
                ConnectionManager.DataSource.Attachment.UpdateAttachment(item, item.Filename, CurrentAttachmentHistories[0].AttachmentHistoryEntity.AttachmentData, string.Empty);
                done = true;
            }
            catch (Exception ex)
            {
                done = false;
                LogManager.LogDebug(ex.Message);
                UIService.ShowMessage(MsgResources.ThereWasAnErrorRevertingTheAttachment);
            }
            finally
            {
                UIService.HideWaitProgress();

                if (done)
                {
                    UIService.ShowMessage(MsgResources.AttachmentSuccessfullyReverted);
                }

                UpdateUI();
            }
        }

        /// <summary>
        /// Reloads the list: in connection mode the records of the entry's deleted attachments (to
        /// resurrect), otherwise the attachment's own records, keeping those whose file name holds
        /// the search text. Then the buttons follow the new selection.
        /// </summary>
        private void UpdateUI()
        {
            var attachments = ConnectionManager.DataSource.Attachment;
            _histories = IsConnectionAttachment
                ? attachments.GetAttachmentsHistoryDeleted(ConnectionId)
                : attachments.GetAttachmentHistory(ConnectionId, _attachment.AttachmentItem.ID);

            historyArrayController.Clear();
            if (_histories != null)
            {
                // The search is a case-insensitive substring match on the file name. For example,
                // "log" matches "Server.LOG". A null file name counts as empty, so it is shown
                // only when the search text is empty.
                historyArrayController.AddRange(_histories
                    .Where(h => string.IsNullOrEmpty(SearchValue) || (h.FileName ?? string.Empty).Contains(SearchValue, StringComparison.OrdinalIgnoreCase))
                    .Select(h => new AttachmentHistoryEntityModel(h)));
            }

            // This is called directly so the buttons and detail fields match whatever selection
            // remains after the reload.
            OnChangeSelection();
        }

        private void OnChangeSelection()
        {
            // With one record selected, Revert is enabled and Compare is not. With two, only
            // Compare is enabled. With three or more, neither is. Resurrect and Delete need at
            // least one selected record.
            resurrectHistoryButton.Enabled = CurrentAttachmentHistories != null;
            deleteHistoryButton.Enabled = CurrentAttachmentHistories != null;
            revertHistoryButton.Enabled = CurrentAttachmentHistories != null && CurrentAttachmentHistories.Length == 1;
			compareHistoryButton.Enabled = CurrentAttachmentHistories != null && CurrentAttachmentHistories.Length == 2;

            // When several records are selected, the details show the first one. When the
            // selection is cleared, the fields keep their last values.
            if (CurrentAttachmentHistories != null)
            {
                Filename = CurrentAttachmentHistories[0].FileName;
                Username = CurrentAttachmentHistories[0].ModifiedUsername;
                DataSourceUser = CurrentAttachmentHistories[0].ModifiedLoggedUsername;
                Action = CurrentAttachmentHistories[0].HistoryTypeDescription;
                CreatedOn = CurrentAttachmentHistories[0].CreationDate;
                ModifiedOn = CurrentAttachmentHistories[0].ModifiedDate;
            }
        }
    }
}
