/*
 * Runs a three-step dialog that moves chosen connections from the open repository into another
 * one. The steps are a repository list, a connection picker and a result page, all tabs of one tab
 * view. Previous and Next move between the first two tabs. The host's OK button starts the
 * transfer and later closes the dialog. Every tab change, checkbox change and busy-state change
 * goes through OnSelectedTabViewItemChanged, which works out again which buttons are enabled. The
 * transfer runs on a background task, then returns to the UI thread to clear the busy flag, fill
 * the completion text and show the result tab.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(TransferToRepositoryViewController))]
    public class TransferToRepositoryViewController : BaseViewController
    {
        /// <summary>
        /// All connections offered in the picker; the three-argument constructor turns null into an
        /// empty array.
        /// </summary>
        private readonly Connection[] _connections;
        /// <summary>
        /// Connections that start checked in the picker, matched by ID.
        /// </summary>
        private readonly Connection[] _selectedConnections;
        /// <summary>
        /// When true, the data source is switched back to the source repository after a successful
        /// transfer.
        /// </summary>
        private readonly bool _keepOriginalRepositoryOpened;
        /// <summary>
        /// Name of the repository open when the list was built, used in the completion text; null
        /// if no listed repository has the current ID.
        /// </summary>
        private string _currentRepositoryName;
        private SelectSessionViewController _entrySelectionController;
        private string _transferCompletedLabelValue;
        /// <summary>
        /// Busy flag; while set, OnSelectedTabViewItemChanged disables navigation, OK and Cancel.
        /// </summary>
        private bool _transfering;

    #region Properties
        /// <summary>
        /// Text for the result page; the setter wraps the assignment in key-value change
        /// notifications so bound controls pick up the new value.
        /// </summary>
        [Export("transferCompletedLabelValue")]
        private string TransferCompletedLabelValue
        {
            get { return _transferCompletedLabelValue; }
            set { WillChangeValue(nameof(TransferCompletedLabelValue)); _transferCompletedLabelValue = value; DidChangeValue(nameof(TransferCompletedLabelValue)); }
        }

        /// <summary>
        /// Bound busy state, with the same change notifications around the assignment as the
        /// completion text.
        /// </summary>
        [Export("transfering")]
        private bool Transfering
        {
            get { return _transfering; }
            set { WillChangeValue(nameof(Transfering)); _transfering = value; DidChangeValue(nameof(Transfering)); }
        }

        [Outlet] private NSTabViewItem entriesTabViewItem { get; set; }
        [Outlet] private NSBox entrySelectionBox { get; set; }
        [Outlet] private HeaderView headerView { get; set; }
        [Outlet] private NSTabViewItem resultTabViewItem { get; set; }
        [Outlet] private NSTabView tabView { get; set; }
        [Outlet] private NSArrayController vaultsArrayController { get; set; }
        [Outlet] private NSTabViewItem vaultsTabViewItem { get; set; }

        /// <summary>
        /// Hands the Previous and Next buttons built in AwakeFromNib to the base dialog's extra
        /// controls.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                return new[] {_butPreviousButton, _butNextButton};
            }
        }

        /// <summary>
        /// The target repository is the first selected row of the list, or null when nothing is
        /// selected or the row isn't a RepositoryEntityModel.
        /// </summary>
        public RepositoryEntity CurrentRepositoryEntity
        {
            get
            {
                var selectedObjects = vaultsArrayController.SelectedObjects;
                return selectedObjects?.Length > 0 && selectedObjects[0] is RepositoryEntityModel repositoryEntityModel ? repositoryEntityModel.Repository : null;
            }
        }
        /// <summary>
        /// True only when the security role grants the NewEntry right; without it SetupTabView
        /// leaves the repository list empty.
        /// </summary>
        private bool DialogRunned { get { return SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.NewEntry); } }
        private readonly NSButton _butPreviousButton = new NSButton();
        private readonly NSButton _butNextButton = new NSButton();
        #endregion

        public new TransferToRepositoryView View => (TransferToRepositoryView)base.View;

        public TransferToRepositoryViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TransferToRepositoryViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Null arguments become empty arrays, so the ID projection in AwakeFromNib and the picker
        /// never get null.
        /// </summary>
        public TransferToRepositoryViewController(Connection[] connections, Connection[] selectedConnections, bool keepOriginalRepositoryOpened) : base(nameof(TransferToRepositoryViewController), NSBundle.MainBundle)
        {
            _connections = connections ?? new Connection[0];
            _selectedConnections = selectedConnections ?? new Connection[0];
            _keepOriginalRepositoryOpened = keepOriginalRepositoryOpened;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.gbTransferToRepositoryWizard;
            headerView.Image = Managers.ImageResources.DashboardTransferToRepositoryLarge;

            // Previous and Next are built in code, not outlets; they get standard push-button
            // styling and are wired to the tab moves.
            _butPreviousButton.Title = UIResources.butPrevious;
            _butPreviousButton.BezelStyle = NSBezelStyle.Rounded;
            _butPreviousButton.Bordered = true;
            _butPreviousButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            _butPreviousButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _butPreviousButton.Activated += ButPreviousButtonOnActivated;

            _butNextButton.Title = UIResources.butNext;
            _butNextButton.BezelStyle = NSBezelStyle.Rounded;
            _butNextButton.Bordered = true;
            _butNextButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            _butNextButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _butNextButton.Activated += ButNextButtonOnActivated;

            // DialogHost can be null; when present, the OK button starts out labelled for the
            // transfer.
            if (DialogHost != null)
                DialogHost.OKButton.Title = UIResources.butTransfer;

            // The picker has to exist before SetupTabView runs, because
            // OnSelectedTabViewItemChanged reads its SelectedConnections whenever a host is
            // present.
            _entrySelectionController = new SelectSessionViewController(_connections, true)
            {
                SelectedConnectionGuids = _selectedConnections.Select(_ => _.ID).ToArray(),
            };
            entrySelectionBox.AddSubview(_entrySelectionController.View);
            // The picker view fills the box, and the autoresizing mask keeps it that size when the
            // box changes.
            _entrySelectionController.View.Frame = new CGRect(new CGPoint(0, 0), entrySelectionBox.Frame.Size);
            _entrySelectionController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            _entrySelectionController.OnSelectedStateChanged += OnSessionSelectionChanged;

            SetupTabView();
        }

        /// <summary>
        /// OK does two jobs. Before the result page it starts the transfer and returns false so the
        /// dialog stays open. On the result page it returns true so the dialog closes. On the
        /// repository tab OK is disabled, so in practice this runs from the picker.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (tabView.Selected != resultTabViewItem)
            {
                TransferSessions();
                return false;
            }

            return true;
        }

        /// <summary>
        /// If the base release refuses, the picker is left alone and false is passed on.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            // Unsubscribing before release stops the released picker from calling back here;
            // nulling the field makes a second call skip this block.
            if (_entrySelectionController != null)
            {
                _entrySelectionController.OnSelectedStateChanged -= OnSessionSelectionChanged;
                var released = _entrySelectionController.Release();
                _entrySelectionController = null;
            }

            return true;
        }

        private void ButNextButtonOnActivated(object sender, EventArgs e)
        {
            FromVaultsToEntries();
        }

        private void ButPreviousButtonOnActivated(object sender, EventArgs e)
        {
            FromNextToBack();
        }

    #region Methods
        /// <summary>
        /// Nothing is listed when the right is missing or repositories aren't supported; in those
        /// cases the button states aren't refreshed here either.
        /// </summary>
        private void SetupTabView()
        {
            if (!DialogRunned)
                return;
            
            if(!SecurityManager.DefaultManager.IsRepositorySupported)
                return;

            var repositories = SecurityManager.DefaultManager.GetAllRepositories().ToList();
            // An empty RepositoryID maps to Guid.Empty. Example: with repositories A (current), B
            // and C, the name becomes A and the list keeps B and C.
            var currentRepositoryId = string.IsNullOrEmpty(RepositoryManager.RepositoryID) ? Guid.Empty : new Guid(RepositoryManager.RepositoryID);
            _currentRepositoryName = repositories.Where(_ => _.ID == currentRepositoryId).Select(_ => _.Name).FirstOrDefault();
            repositories = repositories.Where(_ => _.ID != currentRepositoryId).ToList();

            vaultsArrayController.AddObjects(NSArray.FromNSObjects(repositories.Select(_ => new RepositoryEntityModel(_)).ToArray()));
            vaultsArrayController.SortDescriptors = new NSObject[] { new NSSortDescriptor("Name", true) };
            // Index 0 of the name-sorted arrangement, so the alphabetically first remaining
            // repository starts selected.
            vaultsArrayController.SelectionIndexes = new NSIndexSet(0);

            OnSelectedTabViewItemChanged();
        }

        /// <summary>
        /// Each move checks the current tab first, so a move requested from the wrong step is
        /// ignored.
        /// </summary>
        private void FromVaultsToEntries()
        {
            if (tabView.Selected != vaultsTabViewItem)
                return;

            tabView.Select(entriesTabViewItem);

            OnSelectedTabViewItemChanged();
        }

        private void FromEntriesToResult()
        {
            if (tabView.Selected != entriesTabViewItem)
                return;

            tabView.Select(resultTabViewItem);

            OnSelectedTabViewItemChanged();
        }

        /// <summary>
        /// Back only goes from the picker to the repository list; the result page has no way back.
        /// </summary>
        private void FromNextToBack()
        {
            if (tabView.Selected != entriesTabViewItem)
                return;

            tabView.Select(vaultsTabViewItem);

            OnSelectedTabViewItemChanged();
        }

        /// <summary>
        /// Checking or unchecking a connection can change whether OK is allowed, so the button
        /// states are worked out again.
        /// </summary>
        private void OnSessionSelectionChanged(TreeListNode treeListNode)
        {
            OnSelectedTabViewItemChanged();
        }

        private void OnSelectedTabViewItemChanged()
        {
            // With the three tabs here, Previous is enabled only on the picker and Next only on
            // the repository list. Example: on the picker with no transfer running, Previous is on
            // and Next is off.
            _butPreviousButton.Enabled = tabView.Selected != vaultsTabViewItem && tabView.Selected != resultTabViewItem && !Transfering;
            _butNextButton.Enabled = tabView.Selected != entriesTabViewItem && tabView.Selected != resultTabViewItem && !Transfering;

            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = tabView.Selected == resultTabViewItem ? UIResources.butFinish : UIResources.butTransfer;
                // OK needs a step past the repository list, a target repository, at least one
                // checked connection and no transfer running.
                DialogHost.OKButton.Enabled = tabView.Selected != vaultsTabViewItem && CurrentRepositoryEntity != null && !_entrySelectionController.SelectedConnections.IsNullOrEmpty() && !Transfering;
                // Cancel is off on the result page, so Finish is the only way out there.
                DialogHost.CancelButton.Enabled = tabView.Selected != resultTabViewItem && !Transfering;
            }
        }

        /// <summary>
        /// Check-all and uncheck-all change the selection, so they refresh the buttons; collapse
        /// and expand only change the tree display and skip the refresh.
        /// </summary>
        [Action("CheckAll:")]
        private void ActionAllButtonClicked(NSObject sender)
        {
            _entrySelectionController.SelectAll();
            OnSelectedTabViewItemChanged();
        }

        [Action("CollapseAll:")]
        private void ActionCollapseAll(NSObject sender)
        {
            _entrySelectionController.CollapseAll();
        }

        [Action("ExpandAll:")]
        private void ActionExpandAll(NSObject sender)
        {
            _entrySelectionController.ExpandAll();
        }

        [Action("UncheckAll:")]
        private void ActionUncheckAll(NSObject sender)
        {
            _entrySelectionController.UnselectAll();
            OnSelectedTabViewItemChanged();
        }
        /// <summary>
        /// Each outlet is disposed and then set to null, and the null checks skip outlets already
        /// cleared.
        /// </summary>
        private void DisposeOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
            if (vaultsArrayController != null)
            {
                vaultsArrayController.Dispose();
                vaultsArrayController = null;
            }
            if (tabView != null)
            {
                tabView.Dispose();
                tabView = null;
            }
            if (entrySelectionBox != null)
            {
                entrySelectionBox.Dispose();
                entrySelectionBox = null;
            }
            if (vaultsTabViewItem != null)
            {
                vaultsTabViewItem.Dispose();
                vaultsTabViewItem = null;
            }
            if (entriesTabViewItem != null)
            {
                entriesTabViewItem.Dispose();
                entriesTabViewItem = null;
            }
            if (resultTabViewItem != null)
            {
                resultTabViewItem.Dispose();
                resultTabViewItem = null;
            }
        }
        private void TransferSessions()
        {
            // The busy flag is set and the buttons refreshed before the task starts, so nothing
            // can be pressed twice while the transfer runs.
            Transfering = true;
            OnSelectedTabViewItemChanged();

            Task.Run(() =>
            {
                try
                {
                var selecteConnections = _entrySelectionController.SelectedConnections;
                var currentConnectionRepositoryId = ConnectionManager.DataSource.RepositoryID;
                // The source ID comes from the current data source. The target ID is read on the
                // UI thread through InvokeAndReturn because it comes from the array controller's
                // selection.
                RepositoryManager.Transfer(selecteConnections, currentConnectionRepositoryId.ToGuid(), ThreadManager.InvokeAndReturn(() => CurrentRepositoryEntity.ID), EngineCurrencyManager.DataSourceEngine);
                // Switching back and refreshing the main form's repositories happens on the UI
                // thread, before the result page is shown.
                if (_keepOriginalRepositoryOpened)
                {
                    ThreadManager.Invoke(() =>
                    {
                        var changeRepositoryResult = RepositoryManager.ChangeRepository(currentConnectionRepositoryId.ToGuid());
                        GlobalManager.MainForm.RefreshRepositories();
                    });
                }

                // This step runs only after a successful transfer. It clears the busy flag, writes
                // the source and target names into the completion text (using the N/A label when
                // there is no target), and moves from the picker to the result page.
                ThreadManager.Invoke(() =>
                {
                    Transfering = false;
                    TransferCompletedLabelValue = string.Format(UIResources.lblTransferCompleted, _currentRepositoryName, CurrentRepositoryEntity?.Name ?? UIResources.lblNA);
                    FromEntriesToResult();
                });
                }
                catch (Exception ex)
                {
                    // On failure the error is logged and the dialog stays on the picker with its
                    // buttons worked out again, so the user can retry or cancel.
                    LogManager.LogError(ex);
                    ThreadManager.Invoke(() =>
                    {
                        Transfering = false;
                        OnSelectedTabViewItemChanged();
                    });
                }
            });
        }
    #endregion
    }
}
