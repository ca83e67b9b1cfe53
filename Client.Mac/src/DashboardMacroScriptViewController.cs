/*
 * Builds the dashboard for a macro or script entry: a split view with an action panel of Edit menu
 * command buttons beside a tab view holding the overview panel and the handbook. AwakeFromNib
 * embeds the panel and adds the tabs, then LoadOptions restores the divider and the saved tab,
 * which SaveOptions writes back. When the current connection changes and one is present, the
 * selected tab reloads and the buttons refresh. Unlike the group dashboard, it has no entry list
 * and takes no connection source.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using System;
using static Daldevel.RemoteDesktopManager.Managers.OptionManager;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DashboardMacroScriptViewController : BaseDashboardViewController
    {
        readonly ActionPanelViewController actionPanelViewController = new ActionPanelViewController();
        readonly ConnectionHandbookViewController handbookViewController = new ConnectionHandbookViewController();

        public DashboardMacroScriptViewController (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]        
        public DashboardMacroScriptViewController (NSCoder coder) : base (coder)
        {
        }

        public DashboardMacroScriptViewController() : base("DashboardMacroScriptView")
        {
        }

        /// <summary>
        /// Casts the base view, so the nib's root view must be a DashboardMacroScriptView or this
        /// throws InvalidCastException.
        /// </summary>
        public new DashboardMacroScriptView View => (DashboardMacroScriptView)base.View;

		public override void AwakeFromNib()
		{
            // The delegate keeps the actions pane at a fixed size when the split view resizes.
            this.splitview.Delegate = new DelegateNSSplitView(this);
            View.PreventDrawingWithSubViews = false;
            View.BackgroundColour = NSColor.WindowBackground;
            rightBox.FillColor = ColorConstants.DashboardDarkBackground;
            tabView.TranslatesAutoresizingMaskIntoConstraints = false;

            cvActionPanelContainer.AddSubview(actionPanelViewController.View);
            actionPanelViewController.View.ResetConstraintsForEmbedding(cvActionPanelContainer);

            Resizer.EnableSmallFontInWindow(boxActions);

            // Adds buttons bound to the Edit menu commands for running a typing macro, adding an
            // entry and editing the entry.
            var runTypingMacro = actionPanelViewController.Add(MainMenuManager.EditMenuManager.MnuDataEntryRunTypingMacro);
            var btnAddEntry = actionPanelViewController.Add(MainMenuManager.EditMenuManager.MnuAddEntry);
            var btnEdit = actionPanelViewController.Add(MainMenuManager.EditMenuManager.MnuEditConnection);

            // With only two tabs, the saved indexes are 0 for overview and 1 for handbook. Only
            // the handbook tab has a condition.
            tabView.AddTabPage(overviewPanelView, UIResources.gbOverview, Resources.DescriptionTemplate, ColorConstants.DashboardBoxBorder, null, ConnectionOverviewDidChange);
            tabView.AddTabPage(handbookViewController.View, UIResources.gbHandbook, Resources.HandbookTemplate, NSColor.Clear, ShouldShowHandbook, LoadHandbook);
            tabView.RefreshButtons();

			// Runs after both tabs exist because it validates the saved index against TabCount.
			LoadOptions();

            base.AwakeFromNib();
		}

		public void LoadOptions()
		{
            // Places divider 0 at 275 points past its minimum position.
            this.splitview.SetPositionOfDivider(splitview.MinPositionOfDivider(0) + 275, 0);

			var selectedTab = OptionExtension.DashboardMacroScriptSelectedTab;

            // Any saved index outside 0..1 resets to the first tab, so a saved 2 or -1 both become
            // 0.
            if (OptionExtension.DashboardMacroScriptSelectedTab >= tabView.TabCount || selectedTab < 0)
            {
                selectedTab = 0;
            }

            tabView.SelectedTab = selectedTab;
		}

        public override void SaveOptions()
        {
            OptionExtension.DashboardMacroScriptSelectedTab = tabView.SelectedTab;
        }

        /// <summary>
        /// Returns false with no current connection. Otherwise it requires handbook support, Update
        /// rights on the entry, an online data source and a non-private entry.
        /// </summary>
        public bool ShouldShowHandbook()
        {
            var connection = ConnectionModel?.Connection;

            if (connection == null)
            {
                return false;
            }

            return HandbookManager.IsSupported()
                  && SecurityRoleManager.HasAccess(connection, SecurityRoleRight.Update)
                  && !DataSourceManager.DataSource.IsOffline
                  && !PrivateConnectionManager.IsPrivateConnection(connection);
        }

        public override void ViewWillAppear()
        {
            tabView.RefreshButtons();
        }

        /// <summary>
        /// Whether the dashboard shows a macro or script entry (the model holds one).
        /// </summary>
        private bool IsSessionToolSelected => ConnectionModel?.Connection != null;

        /// <summary>
        /// Reloads the visible tab only when a connection is present. The base handler always runs
        /// afterwards.
        /// </summary>
        protected override void ConnectionDidChange()
        {
            if (IsSessionToolSelected)
            {
                tabView.ReloadSelectedTab();
                tabView.RefreshButtons();
            }

            base.ConnectionDidChange();
        }

        void LoadHandbook()
        {
            handbookViewController.LoadConnectionInControls(ConnectionModel?.Connection);
        }

        void ConnectionOverviewDidChange()
        {
            LoadConnectionOverview(true);
        }

        class DelegateNSSplitView : NSSplitViewDelegate
        {
            readonly DashboardMacroScriptViewController controller;

            public DelegateNSSplitView(DashboardMacroScriptViewController controller)
            {
                this.controller = controller;
            }

            /// <summary>
            /// Returns false only for the actions pane, so resizing changes the other pane's size.
            /// </summary>
            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                return !ReferenceEquals(view, controller.svActionsPane);
            }
        }
    }
}
