/*
 * Lists a connection's handbook page history entries in a nib-bound NSArrayController sorted by
 * creation date, shows the first selected entry's details, and lets the user delete or resurrect
 * entries. AwakeFromNib sets up the header, the dialog buttons and a selectionIndexes observer,
 * then loads the list. From then on, each selection change runs SetControlStates, which recomputes
 * the KVO-exported enable and detail properties that the nib binds to. The buttons and the menu
 * actions both go through DeleteHandbookHistory or ResurrectHandbookPage. Deletion and the
 * permission checks need the connection and data source that only the two-argument constructor
 * sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Plain view class registered so the nib can create it by name.
    /// </summary>
    [Register("ConnectionViewDeletedHandbookHistoryView")]
    public class ConnectionViewDeletedHandbookHistoryView : BaseView
    {
        #region Constructors

        public ConnectionViewDeletedHandbookHistoryView(NativeHandle handle) : base(handle)
        {
        }

        /// <summary>
        /// Used when the nib unarchives the view; it only forwards the coder to BaseView.
        /// </summary>
        [Export("initWithCoder:")]
        public ConnectionViewDeletedHandbookHistoryView(NSCoder coder) : base(coder)
        {
        }

        #endregion
    }

    [Register("ConnectionViewDeletedHandbookHistoryViewController")]
    public partial class ConnectionViewDeletedHandbookHistoryViewController : BaseViewController, INSMenuDelegate
    {
        #region Dynamic Fields

        /// <summary>
        /// Stays null when the controller is built with the engine-only constructor; the delete and
        /// permission paths dereference it.
        /// </summary>
        readonly Business.Connection currentConnection;
        /// <summary>
        /// Taken from the engine's data source in the two-argument constructor and null otherwise.
        /// Every delete goes through it, keyed by the connection ID and a page ID.
        /// </summary>
        readonly HandbookSubDataSource handbookSubDataSource;

        #endregion
        #region Dynamic Properties

        Guid currentConnectionID => currentConnection.ID;

        #endregion
        #region Fields

        /// <summary>
        /// These three buttons are created in code rather than in the nib. AwakeFromNib sets their
        /// titles and handlers, and SetControlStates copies the Enable* values into their Enabled
        /// flags, because no binding reaches them.
        /// </summary>
        readonly NSButton butDelete = new NSButton();
        readonly NSButton butDeleteAll = new NSButton();
        readonly NSButton butResurrect = new NSButton();

        bool enableDelete;
        bool enableDeleteAll;
        bool enableResurrect;
        SortableBindingList<ConnectionHandbookPageHistory> handbookPageHistoriesCache;
        /// <summary>
        /// Starts empty, not null, so the first read of SearchValue returns a string.
        /// </summary>
        string searchValue = string.Empty;

        /// <summary>
        /// Detail fields for the nib's labels. SetControlStates fills them from the first selected
        /// entry.
        /// </summary>
        string selectedAction;
        string selectedCreatedOn;
        string selectedDataSourceUser;
        string selectedFilename;
        string selectedModifiedOn;
        string selectedUsername;

        #endregion

        #region Private Properties

        /// <summary>
        /// The enable/selected properties are KVO-compliant so nib bindings update when they are
        /// set.
        /// </summary>
        [Export("enableDelete")]
        bool EnableDelete
        {
            get => enableDelete;
            set
            {
                // The key passed to WillChangeValue and DidChangeValue must match the Export name
                // exactly. With any other key, bound controls would not see the new value. The
                // same pattern repeats in each property below.
                WillChangeValue("enableDelete");
                enableDelete = value;
                DidChangeValue("enableDelete");
            }
        }

        [Export("enableDeleteAll")]
        bool EnableDeleteAll
        {
            get => enableDeleteAll;
            set
            {
                WillChangeValue("enableDeleteAll");
                enableDeleteAll = value;
                DidChangeValue("enableDeleteAll");
            }
        }

        [Export("enableResurrect")]
        bool EnableResurrect
        {
            get => enableResurrect;
            set
            {
                WillChangeValue("enableResurrect");
                enableResurrect = value;
                DidChangeValue("enableResurrect");
            }
        }

        [Export("searchValue")]
        string SearchValue
        {
            get => searchValue;
            // Every change of the search text reloads the list right away.
            set
            {
                WillChangeValue("searchValue");
                searchValue = value;
                DidChangeValue("searchValue");

                // Runs after DidChangeValue, so the field already holds the new text when the
                // reload starts.
                RefreshData(false);
            }
        }

        [Export("selectedAction")]
        string SelectedAction
        {
            get => selectedAction;
            set
            {
                WillChangeValue("selectedAction");
                selectedAction = value;
                DidChangeValue("selectedAction");
            }
        }

        [Export("selectedCreatedOn")]
        string SelectedCreatedOn
        {
            get => selectedCreatedOn;
            set
            {
                WillChangeValue("selectedCreatedOn");
                selectedCreatedOn = value;
                DidChangeValue("selectedCreatedOn");
            }
        }

        [Export("selectedDataSourceUser")]
        string SelectedDataSourceUser
        {
            get => selectedDataSourceUser;
            set
            {
                WillChangeValue("selectedDataSourceUser");
                selectedDataSourceUser = value;
                DidChangeValue("selectedDataSourceUser");
            }
        }

        [Export("selectedFilename")]
        string SelectedFilename
        {
            get => selectedFilename;
            set
            {
                WillChangeValue("selectedFilename");
                selectedFilename = value;
                DidChangeValue("selectedFilename");
            }
        }

        [Export("selectedModifiedOn")]
        string SelectedModifiedOn
        {
            get => selectedModifiedOn;
            set
            {
                WillChangeValue("selectedModifiedOn");
                selectedModifiedOn = value;
                DidChangeValue("selectedModifiedOn");
            }
        }

        [Export("selectedUsername")]
        string SelectedUsername
        {
            get => selectedUsername;
            set
            {
                WillChangeValue("selectedUsername");
                selectedUsername = value;
                DidChangeValue("selectedUsername");
            }
        }

        #endregion

        #region Outlets

        /// <summary>
        /// Central state of the view. Its SelectedObjects feed CurrentHandbookPageHistories and
        /// HasSelection, and its arranged objects are what Delete All removes.
        /// </summary>
        [Outlet]
        NSArrayController acDocumentation { get; set; }

        /// <summary>
        /// Read only in MenuWillOpen, to compare the clicked row with the selected rows.
        /// </summary>
        [Outlet]
        NSTableView handbookTableView { get; set; }

        [Outlet]
        HeaderView headerView { get; set; }

        /// <summary>
        /// The menu items reach this controller through the Delete:, DeleteAll: and Resurrect:
        /// actions below. The outlets themselves are used here only for release.
        /// </summary>
        [Outlet]
        NSMenuItem mnuDelete { get; set; }
        [Outlet]
        NSMenuItem mnuDeleteAll { get; set; }
        [Outlet]
        NSMenuItem mnuResurrect { get; set; }

        #endregion
        #region Actions

        /// <summary>
        /// Menu actions take the same paths as the button handlers in the Events region. Delete and
        /// Delete All differ only by the deleteAll flag.
        /// </summary>
        [Action("Delete:")]
        void Delete(NSObject sender)
        {
            DeleteHandbookHistory();
        }

        [Action("DeleteAll:")]
        void DeleteAll(NSObject sender)
        {
            DeleteHandbookHistory(true);
        }

        [Action("Resurrect:")]
        void Resurrect(NSObject sender)
        {
            ResurrectHandbookPage();
        }

        #endregion

        #region Constructors

        public ConnectionViewDeletedHandbookHistoryViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ConnectionViewDeletedHandbookHistoryViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Leaves both currentConnection and handbookSubDataSource unset, so this instance can load
        /// and show data but cannot reach the delete calls or the access checks.
        /// </summary>
        public ConnectionViewDeletedHandbookHistoryViewController(ConnectionEngine engine) : base(engine, "ConnectionViewDeletedHandbookHistoryView", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Stores the connection whose ID keys every delete and whose access is checked in
        /// SetControlStates.
        /// </summary>
        public ConnectionViewDeletedHandbookHistoryViewController(ConnectionEngine engine, Connection connection) : base(engine, "ConnectionViewDeletedHandbookHistoryView", NSBundle.MainBundle)
        {
            currentConnection = connection;
            handbookSubDataSource = engine.DataSource.Handbook;
        }

        #endregion

        #region Override Properties

        /// <summary>
        /// These buttons are built in code and shown by the dialog host next to its own OK button.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { butResurrect, butDelete, butDeleteAll };

        #endregion

        #region Custom Properties

        /// <summary>
        /// Null, never an empty array, when nothing is selected; the callers check for null.
        /// </summary>
        public ConnectionHandbookPageHistoryModel[] CurrentHandbookPageHistories
        {
            // Each selected object is converted with "as", so an object that isn't a
            // ConnectionHandbookPageHistoryModel becomes a null element rather than an error. The
            // delete loops skip such elements.
            get { return acDocumentation.SelectedObjects.Length == 0 ? null : acDocumentation.SelectedObjects.Select(r => r as ConnectionHandbookPageHistoryModel).ToArray(); }
        }

        /// <summary>
        /// Exported so nib controls can bind to it. It is true as soon as one object is selected.
        /// </summary>
        [Export("hasSelection")]
        public bool HasSelection => acDocumentation.SelectedObjects.Any();

        /// <summary>
        /// Casts the loaded view to the registered view class, so the nib's root view must be a
        /// ConnectionViewDeletedHandbookHistoryView.
        /// </summary>
        public new ConnectionViewDeletedHandbookHistoryView View => (ConnectionViewDeletedHandbookHistoryView)base.View;

        #endregion
        #region Custom Methods

        /// <summary>
        /// Asks for confirmation using the current row count and the lowercased header title.
        /// Returns false if the user declines or the list is empty, and true after deleting every
        /// listed page's history.
        /// </summary>
        bool DeleteAllHandbookHistories()
        {
            // With 3 rows in the controller, the format gets 3 and the header title in lowercase.
            // The count comes from the controller, not from the list built below.
            var confirmationMessage = string.Format(MsgResources.DoYouReallyWantToDeleteXY, acDocumentation.GetCount(), headerView.Title.ToLower());

            if (!UIManager.ShowConfirmationMessage(confirmationMessage))
                return false;

            // Only the controller's arranged objects are collected, so rows it doesn't present are
            // not deleted. Cast throws if any object has another type; DeleteHandbookHistory
            // catches that and shows its error message.
            var handbookPageHistories = acDocumentation.ArrangedObjects().Select(r => r).Cast<ConnectionHandbookPageHistoryModel>().ToList();
            if (handbookPageHistories.Count == 0)
                return false;

            // This progress is shown only after the user confirms. The caller's own progress has
            // been up since before the confirmation dialog.
            UIManager.ShowWaitProgress(MsgResources.Deleting, 250);
            try
            {
                handbookPageHistories.ForEach(h =>
                {
                    // Rows without a page ID are skipped; Guid.Parse throws on an ID that is
                    // present but malformed, and the caller catches that.
                    if (h != null && !string.IsNullOrEmpty(h.ConnectionHandbookPageID))
                        handbookSubDataSource.DeleteAllHandbookPageHistories(currentConnectionID, Guid.Parse(h.ConnectionHandbookPageID));
                });
                RefreshData(false);
            }
            finally
            {
                UIManager.HideWaitProgress();
            }

            // Returns true once the loop finishes, even if every row was skipped for a missing
            // page ID.
            return true;
        }

        /// <summary>
        /// Shared by the buttons and the menu items. The finally block always hides the progress,
        /// refreshes the buttons and reloads, even when the deleteAll branch returns early. The
        /// success message appears only when the delete method returned true.
        /// </summary>
        void DeleteHandbookHistory(bool deleteAll = false)
        {
            // Shown before any branch runs, so in the Delete All path it is already up while the
            // confirmation dialog asks the user.
            UIManager.ShowWaitProgress(MsgResources.DeletingDocumentationPageHistory);

            var deleted = false;
            try
            {
                if (deleteAll)
                {
                    deleted = DeleteAllHandbookHistories();
                    return;
                }

                deleted = DeleteSelectedHandbookPage();
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. Because deleted is set only when the
                // called method returns, an exception leaves it false, so no success message
                // appears, though pages handled before the exception may already be deleted.
                LogManager.LogDebug(ex.Message);
                UIManager.ShowMessage(MsgResources.ThereWasAnErrorDeletingTheDocumentationPageHistory);
            }
            finally
            {
                UIManager.HideWaitProgress();
                if (deleted)
                {
                    UIManager.ShowMessage(MsgResources.DocumentationPageHistorySuccessfullyDeleted);
                }

                SetControlStates();
                RefreshData(false);
            }
        }

        bool DeleteSelectedHandbookPage()
        {
            if (CurrentHandbookPageHistories == null || CurrentHandbookPageHistories.Length < 1)
                return false;

            foreach (var ConnectionHandbookPageHistoryModel in CurrentHandbookPageHistories)
            {
                if (ConnectionHandbookPageHistoryModel == null || string.IsNullOrEmpty(ConnectionHandbookPageHistoryModel.ConnectionHandbookPageID))
                    continue;

                // Deletes the whole history of each selected page, not just the selected entry.
                handbookSubDataSource.DeleteAllHandbookPageHistories(currentConnectionID, Guid.Parse(ConnectionHandbookPageHistoryModel.ConnectionHandbookPageID));
            }

            // True whenever the selection was non-empty, whether or not any row had a page ID.
            return true;
        }

        /// <summary>
        /// Runs whenever the selection changes. Every button requires Edit rights on the connection
        /// and no limited mode; Delete All needs at least one row, the others need a selection.
        /// </summary>
        void SetControlStates()
        {
            // Each Enable* property is set first so that bound nib controls such as the menu items
            // update. The value is then copied to the matching code-built button.
            EnableResurrect = CurrentHandbookPageHistories != null &&
                              Engine.Role.HasAccess(currentConnection, SecurityRoleRight.Edit) &&
                              !RegistrationManager.IsLimitedMode(Engine);
            butResurrect.Enabled = EnableResurrect;

            EnableDelete = CurrentHandbookPageHistories != null &&
                           CurrentHandbookPageHistories.Length != 0 &&
                           Engine.Role.HasAccess(currentConnection, SecurityRoleRight.Edit) &&
                           !RegistrationManager.IsLimitedMode(Engine);
            butDelete.Enabled = EnableDelete;

            // Depends only on the row count, so Delete All stays enabled with nothing selected as
            // long as the list has rows.
            EnableDeleteAll = acDocumentation.GetCount() > 0 &&
                              Engine.Role.HasAccess(currentConnection, SecurityRoleRight.Edit) &&
                              !RegistrationManager.IsLimitedMode(Engine);
            butDeleteAll.Enabled = EnableDeleteAll;


            // The detail fields show only the first selected entry and are cleared to empty
            // strings when nothing is selected.
            if (CurrentHandbookPageHistories != null)
            {
                // All six fields come from element 0 of the selection. For example, with two rows
                // selected, the first selected object's name, users, action and dates are shown.
                SelectedFilename = CurrentHandbookPageHistories[0].Name;
                SelectedUsername = CurrentHandbookPageHistories[0].ModifiedUsername;
                SelectedDataSourceUser = CurrentHandbookPageHistories[0].ModifiedLoggedUsername;
                SelectedAction = CurrentHandbookPageHistories[0].HistoryTypeDescription;
                SelectedCreatedOn = CurrentHandbookPageHistories[0].CreationDate;
                SelectedModifiedOn = CurrentHandbookPageHistories[0].ModifiedDate;
            }
            else
            {
                SelectedFilename = string.Empty;
                SelectedUsername = string.Empty;
                SelectedDataSourceUser = string.Empty;
                SelectedAction = string.Empty;
                SelectedCreatedOn = string.Empty;
                SelectedModifiedOn = string.Empty;
            }
        }

        #endregion
        #region Intialization

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The same title, lowercased, appears in the Delete All confirmation text.
            headerView.Title = UIResources.gbConnectionViewDeletedHandbookHistory;
            headerView.Image = ImageResources.DocumentDefaultLarge;

            // Shown as a view-only dialog: Cancel is hidden and OK becomes Close.
            if (DialogHost != null)
            {
                // DialogHost is null when the controller isn't shown inside a dialog host. In that
                // case the host buttons are left unchanged.
                DialogHost.CancelButton.Hidden = true;
                DialogHost.OKButton.Title = UIResources.lblClose;
            }

            butDelete.Title = UIResources.lblDelete;
            butDelete.BezelStyle = NSBezelStyle.Rounded;
            // The click handlers call the same methods as the menu actions, so a button click and
            // a menu click behave identically.
            butDelete.Activated += ButDelete_Click;

            butDeleteAll.Title = UIResources.lblDeleteAll;
            butDeleteAll.BezelStyle = NSBezelStyle.Rounded;
            butDeleteAll.Activated += ButDeleteAll_Click;

            butResurrect.Title = UIResources.lblResurrect;
            butResurrect.BezelStyle = NSBezelStyle.Rounded;
            butResurrect.Activated += ButResurrect_Click;
            // Observing starts before the first RefreshData so the button states follow the
            // initial load.
            ObservingHandler.StartObserving(acDocumentation, "selectionIndexes", NSKeyValueObservingOptions.New, SetControlStates);
            // Sorts ascending on the model key creationDateNsDate, so the oldest entries come
            // first. The key must exist on every object in the controller for the sort to work.
            acDocumentation.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("creationDateNsDate", true) };
            RefreshData(false);
        }

        #endregion

        #region INSMenuDelegate Methods

        /// <summary>
        /// A right-click outside the current selection selects the clicked row, so the menu acts on
        /// that row; a right-click inside a multi-row selection keeps the selection.
        /// </summary>
        [Export("menuWillOpen:")]
        public void MenuWillOpen(NSMenu menu)
        {
            // SelectedRows yields row indexes. If the clicked row is already selected, the method
            // returns and leaves a multi-row selection intact.
            foreach (var index in handbookTableView.SelectedRows)
            {
                var row = (int)index;
                if (row == handbookTableView.ClickedRow)
                    return;
            }

            // ClickedRow is negative when the right-click did not land on a row, and then the
            // selection is left alone.
            if (handbookTableView.ClickedRow < 0)
                return;

            // Replacing the selection fires the selectionIndexes observer, so SetControlStates
            // refreshes the enable flags and detail fields before the menu is shown.
            acDocumentation.SelectionIndexes = new NSIndexSet(handbookTableView.ClickedRow);
        }

        public void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
        {
        }

        #endregion
        #region Events

        /// <summary>
        /// The three Activated handlers below forward to the same methods as the Delete:,
        /// DeleteAll: and Resurrect: actions.
        /// </summary>
        void ButDelete_Click(object sender, EventArgs e)
        {
            DeleteHandbookHistory();
        }

        void ButDeleteAll_Click(object sender, EventArgs e)
        {
            DeleteHandbookHistory(true);
        }

        void ButResurrect_Click(object sender, EventArgs e)
        {
            ResurrectHandbookPage();
        }

        #endregion

        /// <summary>
        /// Each outlet is disposed and then set to null. A second call therefore finds null and
        /// skips it, and later code that reads an outlet sees null instead of a disposed object.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (acDocumentation != null)
            {
                acDocumentation.Dispose();
                acDocumentation = null;
            }

            if (handbookTableView != null)
            {
                handbookTableView.Dispose();
                handbookTableView = null;
            }

            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (mnuDelete != null)
            {
                mnuDelete.Dispose();
                mnuDelete = null;
            }

            if (mnuDeleteAll != null)
            {
                mnuDeleteAll.Dispose();
                mnuDeleteAll = null;
            }

            if (mnuResurrect != null)
            {
                mnuResurrect.Dispose();
                mnuResurrect = null;
            }
        }
    }
}
