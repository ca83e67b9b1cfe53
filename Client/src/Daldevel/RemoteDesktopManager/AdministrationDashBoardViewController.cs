/*
 * Drives an administration dashboard with two tabs: an overview that hosts an Avalonia view bound
 * to a dashboard view model, and a security report shown as HTML in a web view.
 * LoadAdministrationDashboardOverView is the entry point. It returns early unless the data source
 * is logged in, points the report descriptor at the engine, and creates the view model and view on
 * first use so later loads reuse them. A quick load fills the overview on the calling thread,
 * while a full load builds the dashboard data and report HTML through ThreadManager.Execute and
 * applies both through ThreadManager.Invoke. Links in the security report pass through a
 * navigation delegate set in AwakeFromNib, which hands internal links to
 * NavigationInternalManager.
 */
using System;
using System.IO;
using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Managers;
using WebKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AdministrationDashBoardViewController")]
    public class AdministrationDashBoardViewController : Client.BaseViewController
    {
        /// <summary>
        /// Hosts the overview; InitializeAvaloniaAdministrationDashboard adds it to
        /// tabOverview.View and pins it to all four edges.
        /// </summary>
        private AvaloniaView<RootDashboardOverviewViewModel> avaloniaAdministrationDashboard;
        /// <summary>
        /// Shared by quick and full loads; RefreshDashboard on it pushes each new dashboard model
        /// into the view.
        /// </summary>
        private RootDashboardOverviewViewModel avaloniaAdministrationDashboardViewModel;

        public AdministrationDashBoardViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AdministrationDashBoardViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the "AdministrationDashBoardView" nib from the main bundle, which connects the
        /// outlets declared below.
        /// </summary>
        public AdministrationDashBoardViewController(ConnectionEngine engine) 
            : base(engine, "AdministrationDashBoardView", NSBundle.MainBundle)
        {

        }

        /// <summary>
        /// Hides the base View with the typed view; the cast throws if the loaded view is of
        /// another type.
        /// </summary>
        public new AdministrationDashBoardView View => (AdministrationDashBoardView)base.View;

        /// <summary>
        /// One descriptor for the controller's lifetime; LoadEngine is called on it before each
        /// load, so Generate in the full load works against the current engine.
        /// </summary>
        private readonly DataSourceSecurityReportDescriptor descriptor = new DataSourceSecurityReportDescriptor();


        public override void AwakeFromNib()
        {
            // The base call comes first, and the outlets are connected by now, so wbSecurityReport
            // can take its delegate here.
            base.AwakeFromNib();

            // navigation
            wbSecurityReport.NavigationDelegate = new NavigationDelegate(this);

        }

        /// <summary>
        /// Quick load fills only the overview on the calling thread; full load also builds the
        /// security report on a worker thread.
        /// </summary>
        public void LoadAdministrationDashboardOverView(bool doQuickLoad)
        {
            // Without a logged-in data source nothing is loaded.
            if (!(ConnectionManager.DataSource?.IsLogged ?? false))
            {
                return;
            }

            // Runs on both quick and full loads, though only the full load generates the report.
            descriptor.LoadEngine(Engine);
            
            // View model and view are created once and reused on later loads.
            if(avaloniaAdministrationDashboardViewModel == null)
                avaloniaAdministrationDashboardViewModel = new RootDashboardOverviewViewModel(Engine);
            if(avaloniaAdministrationDashboard == null)
                avaloniaAdministrationDashboard = new AvaloniaView<RootDashboardOverviewViewModel>(avaloniaAdministrationDashboardViewModel, Engine);

            // On the quick path the security report web view is not touched.
            if (doQuickLoad)
            {
                // The stopwatch is disposed when this block ends, so it times data generation and
                // the refresh.
                using var _ = DebugStopwatchManager.Create("AdministrationDashboardOverviewManager.LoadAdministrationDashboardOverView - Quick Load");

                var dashboardModel = AdministrationDashboardOverviewManager.GenerateDashboardData(Engine);

                // An empty model leaves the overview blank.
                if (dashboardModel != null && (dashboardModel.InfoCards?.Length > 0 || dashboardModel.EntriesCards?.Length > 0))
                {
                    // Adds the view and its constraints each time it runs, so repeat loads add it
                    // again.
                    InitializeAvaloniaAdministrationDashboard();
                    // Runs after the view is added, so the refresh reaches a view that is already
                    // in the tab.
                    avaloniaAdministrationDashboardViewModel.RefreshDashboard(Engine, dashboardModel);
                }
            }
            else
                ThreadManager.Execute(LoadAdministrationDashboardOverViewAsync);
        }

        private void InitializeAvaloniaAdministrationDashboard()
        {
            tabOverview.View.AddSubview(avaloniaAdministrationDashboard);

            // Four equal constraints with multiplier 1 and constant 0 make the view fill the tab
            // exactly; an 800 by 600 tab gives an 800 by 600 view.
            tabOverview.View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(avaloniaAdministrationDashboard, NSLayoutAttribute.Top, NSLayoutRelation.Equal, tabOverview.View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(avaloniaAdministrationDashboard, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, tabOverview.View, NSLayoutAttribute.Leading, 1, 0),
                NSLayoutConstraint.Create(avaloniaAdministrationDashboard, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, tabOverview.View, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(avaloniaAdministrationDashboard, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, tabOverview.View, NSLayoutAttribute.Trailing, 1, 0)
            });
        }

        /// <summary>
        /// Runs off the UI thread; data and HTML are built here and only the UI updates are
        /// marshalled back.
        /// </summary>
        private void LoadAdministrationDashboardOverViewAsync()
        {
            using var _ = DebugStopwatchManager.Create("AdministrationDashboardOverviewManager.LoadAdministrationDashboardOverViewAsync - Full Load");

            // Dashboard data and report HTML are both built before any UI call, so the UI thread
            // only runs the marshalled block.
            var dashboardModel = AdministrationDashboardOverviewManager.GenerateDashboardData(Engine);

            var reportHtml = descriptor.Generate();

            ThreadManager.Invoke(() =>
            {
                // Same test as the quick load: a non-null model needs at least one info card or
                // entries card; zero info cards and two entries cards passes.
                if (dashboardModel != null && (dashboardModel.InfoCards?.Length > 0 || dashboardModel.EntriesCards?.Length > 0))
                {
                    InitializeAvaloniaAdministrationDashboard();
                    avaloniaAdministrationDashboardViewModel.RefreshDashboard(Engine, dashboardModel);
                }

                // The cache is loaded before the HTML is set in the web view.
                Extensions.LoadCache(wbSecurityReport);
                // The report is set even when the overview is skipped for an empty model.
                wbSecurityReport.LoadHtmlString(reportHtml, null);

            });

        }

        [Outlet]
        private NSTabViewItem tabOverview { get; set; }

        [Outlet]
        private NSTabViewItem tabSecurityReport { get; set; }

        [Outlet]
        private NSTabView tvAdministration { get; set; }

        [Outlet]
        private Client.Controls.DashboardWebView wbAdministration { get; set; }

        [Outlet]
        private Client.Controls.DashboardWebView wbSecurityReport { get; set; }

        /// <summary>
        /// Disposes each connected outlet and sets it to null, so a second call does nothing and
        /// unconnected outlets are skipped.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (tabOverview != null)
            {
                tabOverview.Dispose();
                tabOverview = null;
            }

            if (tabSecurityReport != null)
            {
                tabSecurityReport.Dispose();
                tabSecurityReport = null;
            }

            if (tvAdministration != null)
            {
                tvAdministration.Dispose();
                tvAdministration = null;
            }

            if (wbAdministration != null)
            {
                wbAdministration.Dispose();
                wbAdministration = null;
            }

            if (wbSecurityReport != null)
            {
                wbSecurityReport.Dispose();
                wbSecurityReport = null;
            }
        }

        #region NavigationDelegate



        /// <summary>
        /// Set on wbSecurityReport in AwakeFromNib; keeps the controller so internal navigation can
        /// use its Engine.
        /// </summary>
        class NavigationDelegate : WKNavigationDelegate
        {
            private readonly AdministrationDashBoardViewController container;

            public NavigationDelegate(AdministrationDashBoardViewController container)
            {
                this.container = container;
            }

            /// <summary>
            /// Internal links go to NavigationInternalManager and are cancelled in the web view;
            /// everything else loads as usual.
            /// </summary>
            public override void DecidePolicy(WKWebView webView, WKNavigationAction navigationResponse, Action<WKNavigationActionPolicy> decisionHandler)
            {
                var navigationPolicy = WKNavigationActionPolicy.Allow;

                try
                {
                    // A null URL becomes an empty string; a string the Uri constructor cannot
                    // parse throws UriFormatException, which is caught below, and the navigation
                    // stays allowed.
                    if (NavigationInternalManager.IsInternal(new Uri(navigationResponse.Request.Url?.AbsoluteString ?? string.Empty)))
                    {
                        // The Uri is built again from the same URL string for Navigate.
                        NavigationInternalManager.Navigate(container.Engine, new Uri(navigationResponse.Request.Url?.AbsoluteString ?? string.Empty));
                        // Cancel stops the web view from loading the link itself after
                        // NavigationInternalManager has handled it.
                        navigationPolicy = WKNavigationActionPolicy.Cancel;
                    }
                }
                catch (UriFormatException)
                {
                }
                finally
                {
                    // Always called, even if the URI cannot be parsed, so WebKit is never left
                    // waiting on a decision; on an exception the policy stays Allow.
                    decisionHandler(navigationPolicy);
                }

            }

        }
        #endregion
    }
}
