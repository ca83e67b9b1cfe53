/*
 * Drives the contact dashboard. At nib load it sets a split-view delegate, embeds an action panel,
 * and registers an overview tab and a handbook tab. The handbook tab is given ShouldShowHandbook
 * as its predicate. LoadOptions restores the divider position and the last selected tab, and
 * SaveOptions stores the tab index. A connection change with a contact selected reloads the
 * selected tab and refreshes the tab buttons before the base class handles it.
 */
using System;
using System.Linq;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Localization.Csv;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Managers.OptionManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Visitors;
using Daldevel.Resources;

using MobileCoreServices;
using Foundation;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DashboardContactViewController:BaseDashboardViewController
    {
        #region Controller

        #region Properties

        // These controllers are so simple we can just create them and keep them around instead of
        // worrying about lazy instancing (loading/unloading from parent view), injection or similar.
        readonly ActionPanelViewController action_panel_view_controller = new ActionPanelViewController();

        readonly ConnectionHandbookViewController handbook_view_controller = new ConnectionHandbookViewController();

        /// <summary>
        /// Narrows base.View to the nib's DashboardContactView; the cast throws if the loaded view
        /// is of another type.
        /// </summary>
        new public DashboardContactView View
        {
            get { return (DashboardContactView)base.View; }
        }

        #endregion Properties

        public DashboardContactViewController (IntPtr handle)
            : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public DashboardContactViewController(NSCoder coder)
            : base(coder)
        {
        }

        public DashboardContactViewController ()
            : base( nameof(DashboardContactViewController) )
        {
        }

        public override void AwakeFromNib()
        {
            // The delegate keeps the actions pane at a fixed size while the split view resizes.
            splitview.Delegate = new MyNSSplitViewDelegate(this);

            View.PreventDrawingWithSubViews = false;
            View.BackgroundColour = NSColor.WindowBackground;

            ((NSView)tabView).TranslatesAutoresizingMaskIntoConstraints = false;

            rightBox.FillColor = ColorConstants.DashboardDarkBackground;

            // The panel view becomes a subview before its constraints are reset against the
            // container, since Auto Layout constraints need both views in one hierarchy.
            cvActionPanelContainer.AddSubview(action_panel_view_controller.View);
            action_panel_view_controller.View.ResetConstraintsForEmbedding(cvActionPanelContainer);

            boxActions.ModernVisualEffect();

            var addEntryTag = action_panel_view_controller.Add(MainMenuManager.EditMenuManager.MnuAddEntry);
            var editConnectionTag = action_panel_view_controller.Add(MainMenuManager.EditMenuManager.MnuEditConnection);

            // Tab indexes follow registration order: overview is 0 and handbook is 1, which are
            // the values SaveOptions stores. The overview passes null where the handbook passes
            // ShouldShowHandbook.
            tabView.AddTabPage(
                overviewPanelView, UIResources.gbOverview, 
                Resources.DescriptionTemplate, ColorConstants.DashboardBoxBorder, null,
                () => LoadConnectionOverview (true));

            tabView.AddTabPage(
                handbook_view_controller.View, UIResources.gbHandbook, 
                Resources.HandbookTemplate, NSColor.Clear, () => ShouldShowHandbook(), 
                () => RefreshHandbook());

            // Runs after both pages exist and before LoadOptions, which clamps the saved index
            // against TabCount.
            tabView.RefreshButtons();

            LoadOptions();

            base.AwakeFromNib();
        }

        public void LoadOptions()
        {
            // Places the first divider 175 points past its minimum; with a minimum of 0 it lands
            // at 175.
            splitview.SetPositionOfDivider(splitview.MinPositionOfDivider(0) + 175, 0);

            //Load last selected tab
            var selectedTab = OptionExtension.DashboardContactSelectedTab;
            // Any stored index outside 0 to TabCount-1 falls back to the first tab; for example, a
            // saved 5 with two tabs becomes 0.
            if (selectedTab >= tabView.TabCount || selectedTab < 0)
            {
                selectedTab = 0;
            }

            tabView.SelectedTab = selectedTab;
        }

        public override void SaveOptions()
        {
            OptionExtension.DashboardContactSelectedTab = tabView.SelectedTab;
        }

        /// <summary>
        /// The two null checks come first so every later call can use ConnectionModel.Connection.
        /// Any failing check hides the handbook: unsupported handbook, no read right, an offline
        /// data source or a private connection.
        /// </summary>
        public bool ShouldShowHandbook()
        { 
            if (ConnectionModel == null)
                return false;
            if (ConnectionModel.Connection == null)
                return false;

            if (!HandbookManager.IsSupported())
                return false;
            if (!SecurityRoleManager.HasAccess(ConnectionModel.Connection, SecurityRoleRight.Read))
                return false;

            if (DataSourceManager.DataSource.IsOffline)
                return false;
            if (PrivateConnectionManager.IsPrivateConnection(ConnectionModel.Connection))
                return false;

            return true;
        }

        #endregion Controller

        #region Events

        public override void ViewWillAppear()
        {
            // ShouldShowHandbook reads state such as the offline flag, so the buttons are
            // recomputed each time the view appears.
            tabView.RefreshButtons();
        }

        protected override void ConnectionDidChange()
        {
            // With no contact selected the tabs keep their contents; the base handler runs in
            // either case.
            if (IsContactSelected)
            {
                tabView.ReloadSelectedTab();
                tabView.RefreshButtons();
            }

            base.ConnectionDidChange();
        }

        #endregion Events

        #region Tab headers

        void RefreshHandbook()
        {
            handbook_view_controller.LoadConnectionInControls(ConnectionModel?.Connection);
        }

        #endregion Tab headers

        #region Dashboard tweaks

        class MyNSSplitViewDelegate : NSSplitViewDelegate
        {
            readonly DashboardContactViewController Host;

            public MyNSSplitViewDelegate(DashboardContactViewController host)
            {
                Host = host;
            }

            /// <summary>
            /// Returning false for the actions pane keeps its size fixed when the split view
            /// resizes, so the other panes take up the change.
            /// </summary>
            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                return view != Host.svActionsPane;
            }
        }

        #endregion Dashboard tweaks
    }
}
