/*
 * Drives the dashboard page for a selected data entry. AwakeFromNib puts a panel of edit-menu
 * command buttons in the split view's left pane and builds a tab view whose pages are the crypto
 * summary, overview, handbook and, in the enterprise edition, logs. Each page pairs an optional
 * visibility check with a loader that reads the shared ConnectionModel. LoadOptions restores the
 * saved tab index and SaveOptions writes it back. When the connection changes while a data entry
 * is selected, the current tab reloads before the base handler runs.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Dashboard;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DashboardDataEntryViewController")]
    public class DashboardDataEntryViewController : BaseDashboardViewController
    {
        public DashboardDataEntryViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DashboardDataEntryViewController(NSCoder coder) : base(coder)
        {
        }

        public DashboardDataEntryViewController() : base("DashboardDataEntryViewController")
        {
        }

        public DashboardDataEntryView View => (DashboardDataEntryView) base.View;

        /// <summary>
        /// Each tab's loader pushes the current connection into one of these child controllers.
        /// </summary>
        readonly ActionPanelViewController actionPanelViewController = new ActionPanelViewController();
        readonly ConnectionHandbookViewController handbookViewController = new ConnectionHandbookViewController();
        readonly ConnectionLogListViewController logsViewController = new ConnectionLogListViewController(new Connection());
        readonly ConnectionCryptocurrencyColdViewController cryptoViewController = new ConnectionCryptocurrencyColdViewController();

        public override void AwakeFromNib()
        {
            // The delegate stops svActionsPane from being resized automatically, so the action
            // pane keeps its width when the split view changes size.
            splitview.Delegate = new ExtendedSplitViewDelegate(this);

            View.PreventDrawingWithSubViews = false;
            View.BackgroundColour = NSColor.WindowBackground;
            rightBox.FillColor = ColorConstants.DashboardDarkBackground;
            tabView.TranslatesAutoresizingMaskIntoConstraints = false;

            // The panel view must be a subview of the container before
            // ResetConstraintsForEmbedding can pin it there.
            cvActionPanelContainer.AddSubview(actionPanelViewController.View);
            actionPanelViewController.View.ResetConstraintsForEmbedding(cvActionPanelContainer);

            boxActions.InitializeGroupBoxForDashboard();

            // Buttons appear in the panel in the order added, and each one is built from an
            // edit-menu item.
            var btnCheckout = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuCheckOut);
            var btnCheckin = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuCheckIn);
            var btnNewData = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuAddDataEntry);
            var btnEdit = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuEditConnection);
            var btnView = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuDataEntryView);
            var btnOpenURL = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuDataEntryOpenUrl);
            var btnCopyUserName = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuDataEntryCopyUserName);
            var btnCopyPassword = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuDataEntryCopyPassword);
            var btnViewPassword = actionPanelViewController.Add(UIManager.MainMenuManager.EditMenuManager.MnuDataEntryPasswordView);
            
            // Adding order sets the tab indexes that SaveOptions stores: 0 is crypto, 1 is
            // overview, 2 is handbook and 3 is logs. The first lambda decides whether a page shows
            // and the second loads its content.
            tabView.AddTabPage(cryptoViewController.View, UIResources.gbSummary, ImageResources.DataEntryBitcoinLarge, ColorConstants.DashboardBoxBorder, () => ShouldShowCrypto(), () => UpdateCrypto());
            tabView.AddTabPage(overviewPanelView, UIResources.gbOverview, Resources.DescriptionTemplate, ColorConstants.DashboardBoxBorder, null, () => LoadConnectionOverview(true));
            tabView.AddTabPage(handbookViewController.View, UIResources.gbHandbook, Resources.HandbookTemplate, NSColor.Clear, () => ShouldShowHandbook(), () => UpdateHandbook());
            
            // Only the enterprise edition gets a logs tab, so TabCount is 3 or 4. A saved index of
            // 3 therefore falls back to 0 in the other editions.
            if (RegistrationManager.IsEnterpriseEdition)
            {
                tabView.AddTabPage(logsViewController.View, UIResources.gbLogs, Resources.LogsTemplate, NSColor.Clear, null, () => UpdateLog());
            }

            // Buttons are refreshed only after every page exists, so each visibility check is
            // applied.
            tabView.RefreshButtons();

            // LoadOptions checks the saved index against TabCount, so it has to run after all
            // pages are added.
            LoadOptions();
            base.AwakeFromNib();
        }

        public void LoadOptions()
        {
            // Puts the first divider 275 points past its minimum position, which fixes the
            // starting width of the actions pane.
            splitview.SetPositionOfDivider(splitview.MinPositionOfDivider(0) + 275, 0);

            var selectedTab = OptionManager.OptionExtension.DashboardDataEntrySelectedTab;

            // An out-of-range saved index selects the first tab. For example, 5 with 4 tabs gives
            // 0, and -1 also gives 0.
            if (OptionManager.OptionExtension.DashboardDataEntrySelectedTab >= tabView.TabCount || selectedTab < 0)
            {
                selectedTab = 0;
            }

            tabView.SelectedTab = selectedTab;
        }

        public override void SaveOptions()
        {
            OptionManager.OptionExtension.DashboardDataEntrySelectedTab = tabView.SelectedTab;
        }
        
        /// <summary>
        /// The handbook shows only when there is a connection, handbooks are supported, the role
        /// check passes for that connection with Read and Execute and the data source is online. In
        /// every other case it returns false.
        /// </summary>
        public bool ShouldShowHandbook()
        {
            if(ConnectionModel == null)
            {
                return false;
            }
            
            if (ConnectionModel.Connection == null)
                return false;

            if (HandbookManager.IsSupported)
            {
                if (SecurityRoleManager.HasAccess(ConnectionModel.Connection, SecurityRoleRight.Read | SecurityRoleRight.Execute))
                {
                    return !DataSourceManager.DataSource.IsOffline;
                }
            }
            
            return false;
        }
        
        /// <summary>
        /// Returns true when any connection type of the connection's data entry is BitcoinWallet,
        /// and false when there is no model or connection.
        /// </summary>
        public bool ShouldShowCrypto()
        {
            if(ConnectionModel == null)
            {
                return false;
            }
            
            if (ConnectionModel.Connection == null)
                return false;

            return ConnectionModel.Connection.DataEntry.ConnectionTypes.Any(cti => cti.DataEntryConnectionType == DataEntryConnectionType.BitcoinWallet);
        }

        /// <summary>
        /// Tab visibility depends on the current connection and data source state, so the buttons
        /// are re-evaluated every time the view appears.
        /// </summary>
        public override void ViewWillAppear()
        {
            tabView.RefreshButtons();
        }

        /// <summary>
        /// Reloading and refreshing happen only when a data entry is selected, and the base handler
        /// runs after that.
        /// </summary>
        protected override void ConnectionDidChange()
        {
            if (IsDataEntrySelected)
            {
                tabView.ReloadSelectedTab();
                tabView.RefreshButtons();
            }

            base.ConnectionDidChange();
        }

        class ExtendedSplitViewDelegate : NSSplitViewDelegate
        {
            readonly DashboardDataEntryViewController owner;

            public ExtendedSplitViewDelegate(DashboardDataEntryViewController owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Returns false only for the actions pane, so every other pane takes up size changes.
            /// </summary>
            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                return view != owner.svActionsPane;
            }
        }

        void UpdateCrypto()
        {
            cryptoViewController.LoadConnectionInControls(ConnectionModel);
        }

        void UpdateHandbook()
        {
            handbookViewController.LoadConnectionInControls(ConnectionModel?.Connection);
        }

        /// <summary>
        /// The property pattern passes the connection only when both the model and its Connection
        /// are non-null. Otherwise null is passed.
        /// </summary>
        void UpdateLog()
        {
            if (ConnectionModel is {Connection: { }} p)
            {
                logsViewController.LoadConnectionInControls(p.Connection);
            }
            else
            {
                logsViewController.LoadConnectionInControls(null);
            }
        }

        [Outlet]
        NSBox boxActions { get; set; }

        [Outlet]
        NSView cvActionPanelContainer { get; set; }

        [Outlet]
        NSBox rightBox { get; set; }

        [Outlet]
        NSSplitView splitview { get; set; }

        [Outlet]
        NSView svActionsPane { get; set; }

        [Outlet]
        DashboardTabView tabView { get; set; }

        /// <summary>
        /// Disposes each connected outlet and sets it to null. The null checks skip any outlet that
        /// was never connected.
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
    }
}
