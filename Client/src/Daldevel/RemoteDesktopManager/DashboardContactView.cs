/*
 * Contact dashboard with a split view: an action pane holding an embedded action panel with the
 * add-entry and edit-entry commands, and a tab view with overview and handbook pages. AwakeFromNib
 * wires the split view delegate, styles the views, embeds the child views, adds the tabs and then
 * restores the saved divider and tab. SaveOptions stores the selected tab. When the connection
 * changes and a contact is selected, the current tab is reloaded and its buttons refreshed.
 */
using System;
using CoreGraphics;
using Foundation;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{

    #region View
    [Register("DashboardContactView")]
    public class DashboardContactView : RDMBaseView
    {
        public DashboardContactView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DashboardContactView(NSCoder coder) : base(coder)
        {
        }

    }
    #endregion

    #region Controller
    [Register("DashboardContactViewController")]
    public class DashboardContactViewController : BaseDashboardViewController
    {
        #region Constructors
        /// <summary>
        /// Both child controllers are created with the dashboard controller, and their views are
        /// embedded during AwakeFromNib.
        /// </summary>
        readonly ActionPanelViewController _connectionActionPanelController = new ActionPanelViewController();
        readonly ConnectionHandbookViewController _connectionHandbookViewController = new ConnectionHandbookViewController();

        // Called when created from unmanaged code
        public DashboardContactViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public DashboardContactViewController(NSCoder coder) : base(coder)
        {
        }
        public DashboardContactViewController() : base(nameof(DashboardContactViewController))
        {
        }

        #endregion

        /// <summary>
        /// By returning false for the action pane, this delegate keeps that pane's size fixed when
        /// the split view resizes, so the other panes take the change.
        /// </summary>
        private class SplitViewDelegate : NSSplitViewDelegate
        {
            /// <summary>
            /// The controller is kept so its svActionsPane outlet can be compared against the view
            /// being resized.
            /// </summary>
            private readonly DashboardContactViewController _textDocumentView;

            public SplitViewDelegate(DashboardContactViewController textDocumentView)
            {
                _textDocumentView = textDocumentView;
            }

            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                return view != _textDocumentView.svActionsPane;
            }
        }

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
        /// Each outlet is disposed and set to null, so a repeat call skips outlets already
        /// released.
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

        #region Properties

        public DashboardContactView View => (DashboardContactView)base.View;

        #endregion

        #region BaseDashboardViewController
        public override void AwakeFromNib()
        {
            // The delegate must be set before the divider is positioned in LoadOptions.
            splitview.Delegate = new SplitViewDelegate(this);

            View.PreventDrawingWithSubViews = false;
            View.BackgroundColour = NSColor.WindowBackground;

            tabView.TranslatesAutoresizingMaskIntoConstraints = false;

            rightBox.FillColor = ColorConstants.DashboardDarkBackground;

            // The action panel view is added inside its container and then given constraints that
            // make it fill the container.
            cvActionPanelContainer.AddSubview(_connectionActionPanelController.View);
            Extensions.ResetConstraintsForEmbedding(_connectionActionPanelController.View, cvActionPanelContainer);

            UIManager.InitializeGroupBoxForDashboard(boxActions, null, false);
            var btnNew = _connectionActionPanelController.Add(UIManager.MainMenuManager.EditMenuManager.MnuAddEntry);
            _connectionActionPanelController.Add(UIManager.MainMenuManager.EditMenuManager.MnuEditConnection);

            // The overview tab passes null where the handbook tab passes ShouldShowHandbook. Each
            // tab's last argument reloads its content. The handbook tab receives null when the
            // model is null.
            tabView.AddTabPage(overviewPanelView, UIResources.gbOverview, Properties.Resources.DescriptionTemplate, ColorConstants.DashboardBoxBorder,
                null, () => LoadConnectionOverview(true));
            tabView.AddTabPage(_connectionHandbookViewController.View, UIResources.gbHandbook, Properties.Resources.HandbookTemplate, NSColor.Clear,
                ShouldShowHandbook, () => _connectionHandbookViewController.LoadConnectionInControls(ConnectionModel?.Connection));

            tabView.RefreshButtons();

            // This runs after the tabs are added, so TabCount is correct when the saved tab is
            // checked against it.
            LoadOptions();

            base.AwakeFromNib();
        }

        public void LoadOptions()
        {
            // The divider is placed 175 points past its minimum position.
            splitview.SetPositionOfDivider(splitview.MinPositionOfDivider(0) + 175, 0);

            var tab = OptionManager.OptionExtension.DashboardContactSelectedTab;
            // A saved index outside the range from 0 to TabCount minus 1 falls back to 0. For
            // example, 3 with two tabs gives 0, and so does -1.
            if (OptionManager.OptionExtension.DashboardContactSelectedTab >= tabView.TabCount || tab < 0)
                tab = 0;

            tabView.SelectedTab = tab;
        }

        public override void SaveOptions()
        {
            OptionManager.OptionExtension.DashboardContactSelectedTab = tabView.SelectedTab;
        }
        /// <summary>
        /// The handbook is shown only for an existing connection the user may view, when handbooks
        /// are supported and the data source is online.
        /// </summary>
        public bool ShouldShowHandbook()
        {
            if (ConnectionModel == null)
                return false;

            return ConnectionModel.Connection != null && HandbookManager.IsSupported && SecurityRoleManager.HasAccess(ConnectionModel.Connection, SecurityRoleRight.View)
                && !DataSourceManager.DataSource.IsOffline;
        }

        public override void ViewWillAppear()
        {
            tabView.RefreshButtons();
        }

        protected override void ConnectionDidChange()
        {
            // Manage Tab/Pane Display
            if (IsContactSelected)
            {
                tabView.ReloadSelectedTab();
                tabView.RefreshButtons();
            }

            base.ConnectionDidChange();
        }
        #endregion
    }

    #endregion
}
