/*
 * Root dashboard for a PAM vault: a split view with an action pane beside a tab view holding an
 * overview tab and a logs tab. AwakeFromNib builds the child controllers, embeds the action panel,
 * registers each tab with its loader callback, and restores the splitter position that SaveOptions
 * stored. Overview data is generated on a background thread and applied to the view model on the
 * UI thread. A nested navigation delegate hands internal links to NavigationInternalManager
 * instead of letting the web view load them.
 */
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using Daldevel.RemoteDesktopManager.Managers;
using AppKit;
using System.IO;
using WebKit;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DashboardPamVaultRootViewController")]
    public class DashboardPamVaultRootViewController : ConnectionModelViewController
    {
        private RootDashboardOverviewViewModel PamRootDashboardOverview;
        /// <summary>
        /// Returning false for the action pane keeps its width fixed while the split view resizes;
        /// the other panes absorb the change.
        /// </summary>
        private class DashboardConnectionSplitViewDelegate : NSSplitViewDelegate
        {
            private readonly DashboardPamVaultRootViewController host;
            public DashboardConnectionSplitViewDelegate(DashboardPamVaultRootViewController host)
            {
                this.host = host;
            }

            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                return view != host.svActionsPane;
            }
        }
        private class NavigationDelegate : WKNavigationDelegate
        {
            private readonly ConnectionEngine engine;

            public NavigationDelegate(ConnectionEngine engine)
            {
                this.engine = engine;
            }

            /// <summary>
            /// Internal URLs are handed to NavigationInternalManager and the web load is cancelled;
            /// every other URL is allowed. Calling decisionHandler in finally guarantees WebKit
            /// receives a decision even when building the Uri throws, though the exception still
            /// propagates.
            /// </summary>
            public override void DecidePolicy(WKWebView webView, WKNavigationAction navigationResponse, Action<WKNavigationActionPolicy> decisionHandler)
            {
                WKNavigationActionPolicy result = WKNavigationActionPolicy.Allow;
                try
                {
                    var url = new Uri(Convert.ToString(navigationResponse.Request.Url));
                    if (NavigationInternalManager.IsInternal(url))
                    {
                        NavigationInternalManager.Navigate(engine, url);
                        result = WKNavigationActionPolicy.Cancel;
                    }
                }
                finally
                {
                    decisionHandler(result);
                }
            }
        }


        /// <summary>
        /// SaveAsDashboardOverview writes this string to disk as is.
        /// </summary>
        private string html = string.Empty;

        #region Constructors

        // Called when created from unmanaged code
        public DashboardPamVaultRootViewController(NativeHandle handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public DashboardPamVaultRootViewController(NSCoder coder) : base(coder)
        {
        }

        public DashboardPamVaultRootViewController(ConnectionEngine engine) : base(engine, "DashboardPamVaultRootView")
        {
        }

        private ActionPanelViewController actionPanelView;
        private PamConnectionLogListViewController connectionLogListView;

        #endregion

        public new DashboardPamVaultRootView View
        {
            get => (DashboardPamVaultRootView)base.View;
        }

        public override void AwakeFromNib()
        {
            // The delegate is attached first so the action pane keeps its width during the layout
            // that follows.
            svDashboardConnection.Delegate = new DashboardConnectionSplitViewDelegate(this);
            View.PreventDrawingWithSubViews = false;
            View.BackgroundColour = NSColor.WindowBackground;

            // dashboard overview
            PamRootDashboardOverview = new RootDashboardOverviewViewModel(Engine, null);
            // The overview view model is created with the engine and then loaded with it before
            // its tab is added.
            PamRootDashboardOverview.LoadEngine(Engine);

            //ActionPanel
            actionPanelView = new ActionPanelViewController(Engine);

            // connection log
            connectionLogListView = new PamConnectionLogListViewController(Engine);

            // The action panel view must be added to the container before
            // ResetConstraintsForEmbedding pins it to the container.
            cvActionPanelContainer.AddSubview(actionPanelView.View);
            actionPanelView.View.ResetConstraintsForEmbedding(cvActionPanelContainer);

            //tabs
            
            // dashboard overview
            tabView.AddTabPage(new AvaloniaView<RootDashboardOverviewViewModel>(PamRootDashboardOverview, Engine), UIResources.gbOverview, Resources.DescriptionTemplate, Client.ColorConstants.Border, null, () => LoadRootDashboardOverview(), null, null);

            // LoadLogs is handed to the tab view as the logs tab's loader.
            tabView.AddTabPage(connectionLogListView.View, UIResources.lblLogs, Resources.LogsTemplate, Client.ColorConstants.Border, null, () => LoadLogs());

            tabView.RefreshButtons();

            //actions
            actionPanelView.Add(UIManager.MainMenuManager.MnuRefresh);

            // Restores the splitter from options; this needs the outlets, which are already
            // connected at this point.
            LoadOptions();
            base.AwakeFromNib();
        }

        public void LoadOptions()
        {
            // -1 means no position was saved; the fallback is 400 points past the minimum, for
            // example 400 when the minimum is 0.
            if (OptionManager.OptionExtension.DashboardPamVaultRootViewVerticalSplitterPosition != -1)
                svDashboardConnection.SetPositionOfDivider(OptionManager.OptionExtension.DashboardPamVaultRootViewVerticalSplitterPosition, 0);

            else
                svDashboardConnection.SetPositionOfDivider(svDashboardConnection.MinPositionOfDivider(0) + 400, 0);
        }

        /// <summary>
        /// Picks up the current UI engine, pushes it to the child controllers, then redraws the tab
        /// buttons.
        /// </summary>
        public void Refresh()
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            PropagateEngineToViewControllers(engine);

            tabView.RefreshButtons();
        }

        /// <summary>
        /// The suggested name is the dashboard label plus ".html". A write failure is logged and
        /// shown in a critical alert, which ThreadManager.Invoke runs on the UI thread because the
        /// callback may not be on it.
        /// </summary>
        public void SaveAsDashboardOverview()
        {
            string defaultName = UIResources.lblDashboard + ".html";
            Kernel.UIService.ShowSavePanel(FilterConsts.HTML_FILTER, defaultName, true, true, fileName =>
            {
                try
                {
                    File.WriteAllText(fileName, html);
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    ThreadManager.Invoke(() => new NSAlert { AlertStyle = NSAlertStyle.Critical, MessageText = ex.Message }.RunModal());
                }
            });
        }

        /// <summary>
        /// Stores the action pane width; LoadOptions later reads it back as the divider position.
        /// Both null checks avoid a crash when options or the outlet are not available.
        /// </summary>
        public override void SaveOptions()
        {
            if (OptionManager.OptionExtension != null && svActionsPane != null)
                OptionManager.OptionExtension.DashboardPamVaultRootViewVerticalSplitterPosition = (float)svActionsPane.Frame.Width;
        }

        private void LoadLogs()
        {
            // If no connection model is set, null is passed to RefreshData.
            connectionLogListView.RefreshData(base.ConnectionModel?.Connection);
        }

        private void LoadRootDashboardOverview()
        {
            // Load LoadRootDashboardOverview
            ThreadManager.Execute(() =>
            {
                // The stopwatch times both the data generation and the dispatch of the refresh.
                using (DebugStopwatchManager.Create("PamVaultManager.GenerateRootDashboardOverview", true, ProfilerLevel.MethodDuration))
                {
                    // The data is generated on the background thread; only the refresh runs on the
                    // UI thread.
                    var overview = PamVaultManager.GenerateDashboardData(Engine);
                    ThreadManager.Invoke(() =>
                    {
                        PamRootDashboardOverview.RefreshDashboard(Engine, overview);
                    });
                }
            });
        }

        [Outlet]
        private NSView cvActionPanelContainer { get; set; }

        [Outlet]
        private NSView svActionsPane { get; set; }

        [Outlet]
        private Client.BaseSplitView svDashboardConnection { get; set; }

        [Outlet]
        private Client.DashboardTabView tabView { get; set; }

        /// <summary>
        /// Disposes each outlet and clears it, so a repeated call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (cvActionPanelContainer != null)
            {
                cvActionPanelContainer.Dispose();
                cvActionPanelContainer = null;
            }

            if (svActionsPane != null)
            {
                svActionsPane.Dispose();
                svActionsPane = null;
            }

            if (svDashboardConnection != null)
            {
                svDashboardConnection.Dispose();
                svDashboardConnection = null;
            }

            if (tabView != null)
            {
                tabView.Dispose();
                tabView = null;
            }
        }
    }
}
