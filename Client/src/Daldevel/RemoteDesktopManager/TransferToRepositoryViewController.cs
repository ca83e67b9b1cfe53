/*
 * Runs a three-page wizard dialog that moves the checked connections between repositories. The
 * first page lists every repository except the current one, and the second embeds a
 * SelectSessionViewController checkbox tree seeded with the preselected connections. On either of
 * those pages, OK starts the transfer on a background task instead of closing the dialog. When the
 * task finishes, it marshals back to the UI thread, sets the key-value observed result properties
 * and moves to the result page. After each page change, tree selection change and transfer state
 * change, UpdateOkButtonStatus recomputes the Previous, Next, OK and Cancel buttons.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using CoreGraphics;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.Utils;
using Client.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The view controller is loaded from the TransferToRepositoryView nib; its outlets and the
    /// CheckAll:, ExpandAll:, CollapseAll: and UncheckAll: actions are wired there by name.
    /// </summary>
    [Register("TransferToRepositoryViewController")]
    public class TransferToRepositoryViewController : BaseViewController
    {
        /// <summary>
        /// The navigation buttons are built in code rather than as outlets, and
        /// AdditionalDialogControls hands them to the dialog host to display.
        /// </summary>
        private readonly NSButton _previousButton = new NSButton();
        private readonly NSButton _nextButton = new NSButton();

        public TransferToRepositoryViewController(nint handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TransferToRepositoryViewController(NSCoder coder)
            : base(coder)
        {            
        }

        /// <summary>
        /// Null arrays become empty ones so the ID projection in AwakeFromNib never sees null; the
        /// flag decides whether TransferInternal switches to the destination repository afterwards.
        /// </summary>
        public TransferToRepositoryViewController(Connection[] connections, Connection[] selectedConnections, bool keepOriginalRepositoryOpened)
            : base("TransferToRepositoryView", NSBundle.MainBundle)
        {
            _connections = connections ?? new Connection[0];
            _selectedConnections = selectedConnections ?? new Connection[0];
            _keepOriginalRepositoryOpened = keepOriginalRepositoryOpened;
        }

        private readonly Connection[] _connections;
        private readonly Connection[] _selectedConnections;
        /// <summary>
        /// Holds the name of the repository whose ID matches RepositoryManager.RepositoryID, or
        /// null when none matches; it becomes the first argument of the result label.
        /// </summary>
        private string targetVaultName;
        private SelectSessionViewController _viewController;
        /// <summary>
        /// Each setter wraps the assignment in WillChangeValue and DidChangeValue with the exported
        /// key, so nib bindings observing that key refresh; the key strings must match the Export
        /// names exactly.
        /// </summary>
        [Export("transferCompletedLabelValue")]
        private string TransferCompletedLabelValue
        {
            get { return _transferCompletedLabelValue; }
            set
            {
                WillChangeValue("transferCompletedLabelValue");
                _transferCompletedLabelValue = value;
                DidChangeValue("transferCompletedLabelValue");
            }
        }

        /// <summary>
        /// True from the moment Transfer starts until TransferCompleted or TransferFailed runs;
        /// while it is true, UpdateOkButtonStatus disables every navigation and dialog button.
        /// </summary>
        [Export("transfering")]
        private bool IsTransfering
        {
            get { return _isTransfering; }
            set
            {
                WillChangeValue("transfering");
                _isTransfering = value;
                DidChangeValue("transfering");
            }
        }

        [Export("transferSuccessful")]
        private bool WasSuccessful
        {
            get { return _wasSuccessful; }
            set
            {
                WillChangeValue("transferSuccessful");
                _wasSuccessful = value;
                DidChangeValue("transferSuccessful");
            }
        }

        private string _transferCompletedLabelValue;
        private bool _isTransfering;
        private bool _wasSuccessful;
        private readonly bool _keepOriginalRepositoryOpened;

        [Outlet]
        private NSTabViewItem entriesTabViewItem { get; set; }

        [Outlet]
        private NSBox entrySelectionBox { get; set; }

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private NSTabViewItem resultTabViewItem { get; set; }

        [Outlet]
        private NSTabView tabView { get; set; }

        [Outlet]
        private NSArrayController vaultsArrayController { get; set; }

        [Outlet]
        private NSTabViewItem vaultsTabViewItem { get; set; }
        
        public override IEnumerable<NSControl> AdditionalDialogControls
        {
            get
            {
                return new NSButton[]
                {
                    _previousButton,
                    _nextButton
                };
            }
        }

        /// <summary>
        /// Reads only the first selected object, returning null when nothing is selected or that
        /// object is not a RepositoryEntityModel.
        /// </summary>
        public RepositoryEntity CurrentRepositoryEntity
        {
            get
            {
                var models = vaultsArrayController.SelectedObjects;

                if (models != null && models.Length > 0)
                {
                    var model = models[0] as RepositoryEntityModel;

                    if (model != null)
                    {
                        return model.Repository;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Hides the base View with a typed cast, so it throws InvalidCastException if the nib's
        /// view is another type.
        /// </summary>
        public TransferToRepositoryView View
        {
            get
            {
                return (TransferToRepositoryView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.gbTransferToRepositoryWizard;
            headerView.Image = ImageResources.DashboardTransferToRepositoryLarge;

            _previousButton.Title = UIResources.butPrevious;
            _previousButton.BezelStyle = NSBezelStyle.Rounded;
            _previousButton.Bordered = true;
            _previousButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            _previousButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _previousButton.Activated += previousButton_Activated;

            _nextButton.Title = UIResources.butNext;
            _nextButton.BezelStyle = NSBezelStyle.Rounded;
            _nextButton.Bordered = true;
            _nextButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            _nextButton.SetButtonType(NSButtonType.MomentaryPushIn);
            _nextButton.Activated += nextButton_Activated;

            if (DialogHost != null)
                DialogHost.OKButton.Title = UIResources.butTransfer;

            InitialiseVaultsList();

            // Preselection is by connection ID, so connections passed in selectedConnections are
            // checked only if the same IDs appear in the tree built from connections.
            _viewController = new SelectSessionViewController(_connections, true);
            _viewController.SelectedConnectionGuids = _selectedConnections.Select(c => c.ID).ToArray();
            entrySelectionBox.AddSubview(_viewController.View);
            // The child view is sized to the box's current frame and made resizable in both
            // directions so it keeps filling the box.
            _viewController.View.Frame = new CGRect(new CGPoint(0, 0), entrySelectionBox.Frame.Size);
            _viewController.View.AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable;
            _viewController.OnSelectedStateChanged += _viewController_OnSelectedStateChanged;
        }

        void _viewController_OnSelectedStateChanged(TreeListNode node)
        {
            UpdateOkButtonStatus();
        }

        /// <summary>
        /// Only datasource read access is checked here.
        /// </summary>
        private bool HasRepositoryRight
        {
            get
            {
                return SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.DatasourceRead);
            }
        }

        /// <summary>
        /// With no read right or no repository support, the list stays empty and the early return
        /// skips UpdateOkButtonStatus.
        /// </summary>
        private void InitialiseVaultsList()
        {
            if (!HasRepositoryRight)
            {
                return;
            }

            if (!SecurityManager.DefaultManager.IsRepositorySupported)
            {
                return;
            }
            
            var vaults = SecurityManager.DefaultManager.GetAllRepositories().ToList();
            // A null or empty ID maps to Guid.Empty, which then matches no repository, so
            // targetVaultName stays null and nothing is filtered out; a non-GUID string makes new
            // Guid throw FormatException.
            var currentVaultID = string.IsNullOrEmpty(RepositoryManager.RepositoryID) ? Guid.Empty : new Guid(RepositoryManager.RepositoryID);
            targetVaultName = vaults.Where(v => v.ID == currentVaultID).Select(v => v.Name).FirstOrDefault();
            vaults = vaults.Where(v => v.ID != currentVaultID).ToList();
            vaultsArrayController.AddObjects(NSArray.FromNSObjects(vaults.Select(v => new RepositoryEntityModel(v)).ToArray()));
            // Sorts ascending on the model's canWriteKey value, then selects row 0 of the sorted
            // list; with an empty list nothing is selected and CurrentRepositoryEntity returns
            // null.
            vaultsArrayController.SortDescriptors = new NSObject[] { new NSSortDescriptor("canWriteKey", true), };
            vaultsArrayController.SelectionIndexes = new NSIndexSet(0);

            UpdateOkButtonStatus();
        }

        #region Navigation

        /// <summary>
        /// Each navigation method moves only from one specific page and ignores calls made from any
        /// other page, so a stray click or callback cannot skip a step.
        /// </summary>
        private void GoToNext()
        {
            if (tabView.Selected != vaultsTabViewItem)
                return;
            
            tabView.Select(entriesTabViewItem);
            UpdateOkButtonStatus();
        }

        /// <summary>
        /// Reached only from the transfer callbacks; it expects the entries page to still be
        /// selected, which holds because OK is disabled on the vaults page.
        /// </summary>
        private void GoToTransferRequest()
        {
            if (tabView.Selected != entriesTabViewItem)
                return;

            tabView.Select(resultTabViewItem);
            UpdateOkButtonStatus();
        }

        private void GoToPrevious()
        {
            if (tabView.Selected != entriesTabViewItem)
                return;

            tabView.Select(vaultsTabViewItem);
            UpdateOkButtonStatus();
        }

        #endregion

        /// <summary>
        /// Example: on the entries page with two checked connections and no transfer running,
        /// Previous is enabled, Next is disabled, and OK reads Transfer and is enabled. On the
        /// result page Previous, Next and Cancel are disabled and OK reads Finish.
        /// </summary>
        private void UpdateOkButtonStatus()
        {
            _previousButton.Enabled = tabView.Selected == vaultsTabViewItem || tabView.Selected == resultTabViewItem ? false : !IsTransfering;
            _nextButton.Enabled = tabView.Selected == entriesTabViewItem || tabView.Selected == resultTabViewItem ? false : !IsTransfering;

            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = (tabView.Selected == resultTabViewItem) ? UIResources.butFinish : UIResources.butTransfer;
                DialogHost.OKButton.Enabled = tabView.Selected != vaultsTabViewItem && !ArrayUtils.IsNullOrEmpty(_viewController.SelectedConnections) && !IsTransfering;
                DialogHost.CancelButton.Enabled = tabView.Selected != resultTabViewItem && !IsTransfering;
            }
        }

        /// <summary>
        /// Returning false keeps the dialog open, so the first OK press starts the transfer and
        /// only the OK press on the result page lets the dialog close.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (tabView.Selected != resultTabViewItem)
            {
                Transfer();
                return false;
            }

            return true;
        }

        /// <summary>
        /// The handler is detached before the child is released so no selection callback reaches
        /// this controller afterwards; the child's Release result is not used.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            if (_viewController != null)
            {
                _viewController.OnSelectedStateChanged -= _viewController_OnSelectedStateChanged;
                var result = _viewController.Release();
                _viewController = null;
            }
            
            return true;
        }

        #region Event Handler - Navigation

        private void nextButton_Activated(object sender, EventArgs e)
        {
            GoToNext();
        }

        private void previousButton_Activated(object sender, EventArgs e)
        {
            GoToPrevious();
        }

        #endregion

        
        #region Actions

        [Action("CheckAll:")]
        private void _checkAllButton_Activated(NSObject sender)
        {
            _viewController.SelectAll();
            UpdateOkButtonStatus();
        }

        [Action("ExpandAll:")]
        private void _expandAllButton_Activated(NSObject sender)
        {
            _viewController.ExpandAll();
        }

        [Action("CollapseAll:")]
        private void _collapseAllButton_Activated(NSObject sender)
        {
            _viewController.CollapseAll();
        }

        [Action("UncheckAll:")]
        private void _uncheckAllButton_Activated(NSObject sender)
        {
            _viewController.UnselectAll();
            UpdateOkButtonStatus();
        }

        #endregion

        #region dispose

        /// <summary>
        /// Disposes each outlet once and nulls it, so a second call skips it.
        /// </summary>
        void DisposeProperties()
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
        #endregion

        #region Transfert logic

        /// <summary>
        /// The task is not awaited; TransferInternal catches its own exceptions and reports back
        /// through TransferCompleted or TransferFailed.
        /// </summary>
        private void Transfer()
        {
            IsTransfering = true;
            UpdateOkButtonStatus();
            var thread = System.Threading.Tasks.Task.Run(() => TransferInternal());
        }

        /// <summary>
        /// Runs on a worker thread. CurrentRepositoryEntity reads the array controller, so it is
        /// fetched through ThreadManager.InvokeAndReturn rather than read directly.
        /// </summary>
        void TransferInternal()
        {
            try
            {
                var transferedConnections = _viewController.SelectedConnections;
                // The destination comes from the connection manager's data source, and the origin
                // is the repository selected on the first page; both are passed to
                // RepositoryManager.Transfer in that order.
                var destinationGuid = ConnectionManager.DataSource.RepositoryID.ToGuid();
                var origin = ThreadManager.InvokeAndReturn(() => CurrentRepositoryEntity.ID, false);
                RepositoryManager.Transfer(transferedConnections, destinationGuid, origin);

                // When requested, the UI thread switches to the destination repository and has the
                // main form reload its repository list before the result is shown.
                if (_keepOriginalRepositoryOpened)
                {
                    ThreadManager.Invoke(() =>
                    {
                        RepositoryManager.ChangeRepository(destinationGuid);
                        ((IMainForm)UIManager.FrmMain).RefreshRepositories();
                    }, false);
                }

                // The completion handler is marshalled to the UI thread because it changes
                // KVO-bound properties and the tab selection.
                ThreadManager.Invoke(() => TransferCompleted(), false);
            }
            catch (Exception ex)
            {
                // Any exception that reaches this catch is logged, then the failure page is shown
                // in place of the success page.
                LogManager.LogError(ex);
                ThreadManager.Invoke(() => TransferFailed(), false);
            }
        }

        /// <summary>
        /// IsTransfering is cleared before GoToTransferRequest, so that method's
        /// UpdateOkButtonStatus call enables OK as Finish.
        /// </summary>
        private void TransferCompleted()
        {
            WasSuccessful = true;
            IsTransfering = false;
            // The resource format receives targetVaultName first and then the selected
            // repository's name, or lblNA when no repository is selected.
            TransferCompletedLabelValue = string.Format(UIResources.lblTransferCompleted, targetVaultName, CurrentRepositoryEntity == null ? UIResources.lblNA : CurrentRepositoryEntity.Name);
            GoToTransferRequest();
        }

        /// <summary>
        /// Mirrors TransferCompleted, except that it sets WasSuccessful to false and uses the
        /// failure resource string.
        /// </summary>
        private void TransferFailed()
        {
            WasSuccessful = false;
            IsTransfering = false;
            TransferCompletedLabelValue = string.Format(UIResources.lblTransferFailed, targetVaultName, CurrentRepositoryEntity == null ? UIResources.lblNA : CurrentRepositoryEntity.Name);
            GoToTransferRequest();
        }

        #endregion
    }
}
