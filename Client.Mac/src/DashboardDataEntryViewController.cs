/*
 * Drives the data-entry dashboard. Once the nib has loaded, it fills an action panel with buttons
 * bound to edit-menu items. It then builds a tab strip of crypto, overview and handbook pages,
 * plus a log page in the enterprise edition. Each tab gets a load step that pushes the current
 * connection into a child controller, and some tabs also get a condition delegate. When the base
 * class reports a new connection, the selected tab reloads. The chosen tab index is saved to and
 * restored from option settings, and a nested split-view delegate stops the action pane from being
 * resized.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under this name, so a nib or
    /// storyboard can create it by that name.
    /// </summary>
    [Register("DashboardDataEntryViewController")]
    public class DashboardDataEntryViewController : BaseDashboardViewController
    {
        #region Constructors

        /// <summary>
        /// Used by the runtime when it wraps a native instance that already exists.
        /// </summary>
        public DashboardDataEntryViewController(IntPtr handle)
            : base(handle)
        {
        }

        /// <summary>
        /// Used when the controller is unarchived from a nib.
        /// </summary>
        [Export("initWithCoder:")]
        public DashboardDataEntryViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Passes the nib name to the base constructor for code-created instances.
        /// </summary>
        public DashboardDataEntryViewController()
            : base(@"DashboardDataEntryViewController")
        {
        }

        #endregion

        #region Outlets

        [Outlet]
        private NSBox boxActions { get; set; }

        [Outlet]
        private NSView cvActionPanelContainer { get; set; }

        [Outlet]
        private NSBox rightBox { get; set; }

        [Outlet]
        private NSSplitView splitview { get; set; }

        [Outlet]
        private NSView svActionsPane { get; set; }

        [Outlet]
        private DashboardTabView tabView { get; set; }

        /// <summary>
        /// Disposes each outlet and clears its reference; the null checks make a second call a
        /// no-op instead of a second Dispose.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (boxActions != null)
            {
                boxActions.Dispose();
                boxActions = null;
            }

            if (cvActionPanelContainer != null)
            {
                cvActionPanelContainer.Dispose();
                cvActionPanelContainer = null;
            }

            if (rightBox != null)
            {
                rightBox.Dispose();
                rightBox = null;
            }

            if (splitview != null)
            {
                splitview.Dispose();
                splitview = null;
            }

            if (svActionsPane != null)
            {
                svActionsPane.Dispose();
                svActionsPane = null;
            }

            if (tabView != null)
            {
                tabView.Dispose();
                tabView = null;
            }
        }

        #endregion

        #region Private variables

        /// <summary>
        /// Created together with this controller; its view only joins the hierarchy in
        /// AwakeFromNib, inside cvActionPanelContainer.
        /// </summary>
        private readonly ActionPanelViewController _actionPanelViewController = new ActionPanelViewController();
        private readonly ConnectionCryptocurrencyColdViewController _connectionCryptocurrencyColdViewController = new ConnectionCryptocurrencyColdViewController();
        private readonly ConnectionHandbookViewController _connectionHandbookViewController = new ConnectionHandbookViewController();
        /// <summary>
        /// Built with a fresh Connection; LoadConnectionInControlsLog later hands it the selected
        /// connection.
        /// </summary>
        private readonly ConnectionLogListViewController _connectionLogListViewController = new ConnectionLogListViewController(new Connection());
        #endregion

        #region Properties

        /// <summary>
        /// Hides the base View with a typed cast, which throws InvalidCastException if the nib's
        /// root view is of another class.
        /// </summary>
        public new DashboardDataEntryView View => (DashboardDataEntryView)base.View;

        #endregion

        #region Override

        /// <summary>
        /// Outlets are only connected once the nib has loaded, so all wiring happens here;
        /// base.AwakeFromNib runs last, after tabs and options are in place.
        /// </summary>
        public override void AwakeFromNib()
        {
            // The delegate holds this controller so it can compare the resized subview against
            // svActionsPane.
            splitview.Delegate = new SplitviewDelegate(this);
            View.PreventDrawingWithSubViews = false;
            View.BackgroundColour = NSColor.WindowBackground;

            // rightBox backgournd color for Tabbar
            rightBox.FillColor = ColorConstants.DashboardDarkBackground;

            // Autolayout
            tabView.TranslatesAutoresizingMaskIntoConstraints = false;

            // Action section
            cvActionPanelContainer.AddSubview(_actionPanelViewController.View);
            _actionPanelViewController.View.ResetConstraintsForEmbedding(cvActionPanelContainer);
            boxActions.CreateTitledBox();
            // Buttons are added in this order, each built from an edit-menu item of
            // Program.MainMenuManager.
            var btnCheckOut = _actionPanelViewController.Add(Program.MainMenuManager.EditMenuManager.MnuCheckOut);
            var btnCheckIn = _actionPanelViewController.Add(Program.MainMenuManager.EditMenuManager.MnuCheckIn);
            var btnAddDataEntry = _actionPanelViewController.Add(Program.MainMenuManager.EditMenuManager.MnuAddDataEntry);
            var btnEdit = _actionPanelViewController.Add(Program.MainMenuManager.EditMenuManager.MnuEditConnection);
            _actionPanelViewController.Add(Program.MainMenuManager.EditMenuManager.MnuDataEntryView);
            var btnOpenWebpage = _actionPanelViewController.Add(Program.MainMenuManager.EditMenuManager.MnuDataEntryOpenUrl);
            var btnCopyUserName = _actionPanelViewController.Add(Program.MainMenuManager.EditMenuManager.MnuDataEntryCopyUserName);
            var btnCopyPass = _actionPanelViewController.Add(Program.MainMenuManager.EditMenuManager.MnuDataEntryCopyPassword);
            _actionPanelViewController.Add(Program.MainMenuManager.EditMenuManager.MnuDataEntryPasswordView);

            // tab options

            this.tabView.AddTabPage(_connectionCryptocurrencyColdViewController.View, UIResources.gbSummary, ImageResources.DataEntryBitcoinLarge.ToNSImage(), ColorConstants.DashboardBoxBorder, () => this.ShouldShowCrypto(), () =>
            {
                // Load step for the first tab added (index 0); the ShouldShowCrypto delegate
                // passed just before is this tab's condition.
                this.LoadConnectionInControlsCrypto();
            });

            // Overview
            this.tabView.AddTabPage(this.overviewPanelView, UIResources.gbOverview, Resources.DescriptionTemplate, ColorConstants.DashboardBoxBorder, null, () =>
            {
                // Overview tab (index 1) passes null instead of a condition delegate.
                this.LoadConnectionOverview();
            });

            // Handbook

            this.tabView.AddTabPage(this._connectionHandbookViewController.View, UIResources.gbHandbook, Resources.HandbookTemplate, NSColor.Clear, () => this.ShouldShowHandbook(), () =>
            {
                this.LoadConnectionInControsHandbook();
            });

            // Log
            if (RegistrationManager.IsEnterpriseEdition)
            {
                // Added only in the enterprise edition, so TabCount is 4 there and 3 otherwise;
                // this changes which saved indices LoadOptions accepts.
                this.tabView.AddTabPage(this._connectionLogListViewController.View, UIResources.gbLogs, Resources.LogsTemplate, NSColor.Clear, null, () =>
                {
                    this.LoadConnectionInControlsLog();
                });
            }

            // Runs after every AddTabPage call so the buttons cover all pages.
            this.tabView.RefreshButtons();
            // Must follow tab creation, because the saved index is checked against TabCount.
            this.LoadOptions();

            base.AwakeFromNib();
        }

        /// <summary>
        /// Sets the split divider and restores the saved tab, falling back to tab 0 when the saved
        /// index is out of range.
        /// </summary>
        public void LoadOptions()
        {
            // Places the first divider 275 points past its minimum; with a minimum of 0 it lands
            // at 275.
            splitview.SetPositionOfDivider(splitview.MinPositionOfDivider(0) + 275, 0);
            int tabSelected = OptionManager.OptionExtension.DashboardDataEntrySelectedTab;

            // Example: the enterprise edition saved 3 (the log tab), but TabCount is 3 in another
            // edition, so 3 >= 3 resets it to 0; a saved -1 also becomes 0.
            if (OptionManager.OptionExtension.DashboardDataEntrySelectedTab >= tabView.TabCount || tabSelected < 0)
            {
                tabSelected = 0;
            }

            tabView.SelectedTab = tabSelected;
        }

        /// <summary>
        /// Stores the current tab index so LoadOptions can restore it later.
        /// </summary>
        public override void SaveOptions()
        {
            OptionManager.OptionExtension.DashboardDataEntrySelectedTab = tabView.SelectedTab;
        }

        /// <summary>
        /// True only when a connection is present, handbooks are supported, the user holds ReadTax
        /// on it, the data source is online, and the connection is not private.
        /// </summary>
        public bool ShouldShowHandbook()
        {
            if(this.ConnectionModel == null)
            {
                return false;
            }

            if (this.ConnectionModel.Connection == null)
            {
                return false;
            }

            // The null checks above run first, so HasAccess and IsPrivateConnection never receive
            // a null connection.
            if(HandbookManager.IsSupported() && SecurityRoleManager.HasAccess(this.ConnectionModel.Connection, SecurityRoleRight.ReadTax) && !DataSourceManager.DataSource.IsOffline && !PrivateConnectionManager.IsPrivateConnection(this.ConnectionModel.Connection))
            {
                return true;
            }

            return false;
        }

        public bool ShouldShowCrypto()
        {
            // Short-circuit evaluation keeps a null model or connection from being dereferenced;
            // one BitcoinCold connection type among the data entry's types is enough.
            return this.ConnectionModel != null && this.ConnectionModel.Connection != null && this.ConnectionModel.Connection.DataEntry.ConnectionTypes.Any(x => x.DataEntryConnectionType == DataEntryConnectionType.BitcoinCold);
        }

        public override void ViewWillAppear()
        {
            // Calls RefreshButtons again on each appearance, not just once in AwakeFromNib.
            this.tabView.RefreshButtons();
        }

        /// <summary>
        /// Tabs reload only while a data entry is selected, otherwise the panel is left as it was.
        /// </summary>
        /// <summary>
        /// Whether the dashboard shows a data entry (the model holds one).
        /// </summary>
        private bool IsDataEntrySelected => ConnectionModel?.Connection != null;

        /// <summary>
        /// With no connection, the tabs keep their previous content; in both cases the base handler
        /// runs afterwards.
        /// </summary>
        protected override void ConnectionDidChange()
        {
            if (this.IsDataEntrySelected)
            {
                this.tabView.ReloadSelectedTab();
                this.tabView.RefreshButtons();
            }

            base.ConnectionDidChange();
        }

        #endregion

        #region Private event handlers

        void LoadConnectionInControlsCrypto()
        {
            // Passes the whole model, unlike the handbook and log loaders, which pass only its
            // connection.
            this._connectionCryptocurrencyColdViewController.LoadConnectionInControls(this.ConnectionModel);
        }

        void LoadConnectionInControsHandbook()
        {
            // Passes null when there is no model.
            this._connectionHandbookViewController.LoadConnectionInControls(this.ConnectionModel?.Connection);
        }

        void LoadConnectionInControlsLog()
        {
            this._connectionLogListViewController.LoadConnectionInControls(this.ConnectionModel?.Connection);
        }

        #endregion

        /// <summary>
        /// Returning false for the actions pane keeps its size fixed when the split view resizes,
        /// so the other pane takes up the change.
        /// </summary>
        private class SplitviewDelegate : NSSplitViewDelegate
        {
            private readonly DashboardDataEntryViewController _controller;

            public SplitviewDelegate(DashboardDataEntryViewController controller)
            {
                _controller = controller;
            }

            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                return view != _controller.svActionsPane;
            }
        }
    }
}
