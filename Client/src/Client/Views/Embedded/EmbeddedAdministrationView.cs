/*
 * Shows an administration dashboard overview and a security report as two notebook tabs that share
 * one WebView. The WebView is moved into whichever tab is current each time the page switches.
 * Reload starts LoadAdministrationDashboardOverviewAsync, which builds the HTML for the current
 * tab on a background thread through ThreadManager.Execute and hands it back through
 * ThreadManager.Invoke. There, loadGeneration discards results from superseded loads. Link clicks
 * in the page pass through the policy handler, which sends new-window links to the external
 * browser and internal links to NavigationInternalManager.
 */
using System;
using System.IO;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business;
using Client.Helpers;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business.Common;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Support;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Gdk;
using Gtk;
using Daldevel.RemoteDesktopManager.Interfaces;
using Client.Interfaces;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Utils = Daldevel.RemoteDesktopManager.Utils;

namespace Client.Views.Embedded
{
    public class EmbeddedAdministrationView : BaseEmbeddedView, IReportViewer
    {
        [Builder.Object] private readonly Notebook notebook;

        /// <summary>
        /// These are the two tab pages; the WebView is reparented into one of them, and reportBox
        /// marks the security report tab.
        /// </summary>
        readonly Box overviewBox = new Box(Orientation.Vertical, 5) { Visible = true, Expand = true };
        readonly Box reportBox = new Box(Orientation.Vertical, 5) { Visible = true, Expand = true };

        readonly WebView webView;

        /// <summary>
        /// RefreshContent sets this so that the next handled internal navigation does not stop the
        /// page load; it is cleared after that one navigation.
        /// </summary>
        private bool reloadPage = false;

        /// <summary>
        /// Incremented on every load so that only the most recent background result is shown.
        /// </summary>
        private int loadGeneration = 0;

        /// <summary>
        /// Created on the first security report load and reused afterwards; RefreshContent needs
        /// both to exist, so it depends on the report tab having loaded once.
        /// </summary>
        private DataSourceSecurityReportDescriptor securityReportDescriptor;

        private ReportParameterInfo securityReportParameterInfo;

        public EmbeddedAdministrationView(ConnectionEngine engine, EmbeddedConnectionResult embeddedConnectionResult) : this(engine, embeddedConnectionResult, BuilderHelper.CreateBuilder())
        {}
        
        EmbeddedAdministrationView(ConnectionEngine engine, EmbeddedConnectionResult embeddedConnectionResult, Builder builder) : base(engine, embeddedConnectionResult, builder.GetRawOwnedObject("EmbeddedAdministrationView"))
        {
            builder.Autoconnect(this);
               BuilderHelper.Translate(this);

            webView = new WebView(false) { Visible = true, Expand = true, CacheModel = WebView.WebKitCacheModel.WEBKIT_CACHE_MODEL_DOCUMENT_VIEWER };
            webView.OnDecidePolicyHandler += WebViewOnOnDecidePolicyHandler;

            notebook.InsertPage(overviewBox, new Label(UIResources.gbOverview), 0);
            notebook.InsertPage(reportBox, new Label(UIResources.gbSecurityReport), 1);
            // Every tab switch moves the WebView and loads that tab's content again.
            notebook.SwitchPage += (o, args) =>
            {
                Reload();
            };

            Reload();
        }

        private string DashboardHtml => AdministrationDashboardOverviewManager.DashboardHtml;

        public void RefreshContent()
        {
            ReportResult report = securityReportDescriptor.Refresh(securityReportParameterInfo);
            webView.LoadHtml(report.Content);
            reloadPage = true;
        }

        public void Reload()
        {
            // Nothing happens if the current page is not a container the WebView can be placed in.
            if (!(notebook.CurrentPageWidget is Container parent))
                return;

            webView.SwitchParent(parent);
            LoadAdministrationDashboardOverviewAsync();
        }

        public void SaveAsAdministrationDashboardOverView()
        {
            UIManager.ShowSavePanel(new[]{".htm"}, UIResources.lblAdministration + ".htm", delegate (string file)
            {
                // A name typed without an extension gets .htm, and write errors are only logged.
                if (string.IsNullOrEmpty(Path.GetExtension(file)))
                    file += ".htm";

                try
                {
                    File.WriteAllText(file, DashboardHtml);
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex, false, true);
                }
            });

        }

        private void LoadAdministrationDashboardOverviewAsync()
        {
			// Example: switching to the report tab sets the generation to 1, and a quick switch
			// back sets it to 2. When the slow report finishes, 1 no longer equals 2, so its HTML
			// is dropped.
			int generation = ++loadGeneration;
			if (notebook.CurrentPageWidget == reportBox)
			{
                ThreadManager.Execute(() =>
                {
                    // Both objects are created lazily on the worker thread, and LoadEngine runs on
                    // every load so the report uses the view's current engine.
                    securityReportParameterInfo ??= new ReportParameterInfo();
                    securityReportDescriptor ??= new DataSourceSecurityReportDescriptor();

                    securityReportDescriptor.LoadEngine(Engine);

                    string securityReport = securityReportDescriptor.Generate();

                    ThreadManager.Invoke(() =>
                    {
                        if (generation == loadGeneration)
                            webView.LoadHtml(securityReport);
                    }, waitResult: false);
                });
            }
			else
			{
                ThreadManager.Execute(() =>
                {
                    var defaultHtml = AdministrationDashboardOverviewManager.GenerateDashboardHtml(Engine);

                    ThreadManager.Invoke(() =>
                    {
                        if (generation == loadGeneration)
                            webView.LoadHtml(defaultHtml);
                    }, waitResult: false);
                });
            }
        }

        private bool WebViewOnOnDecidePolicyHandler(IntPtr view, IntPtr decision, WebView.WebKitPolicyDecisionType type)
        {
            // Response decisions are left to default handling; only navigation and new-window
            // requests are examined.
            if (type == WebView.WebKitPolicyDecisionType.WEBKIT_POLICY_DECISION_TYPE_RESPONSE)
                return false;

            WebView webview = webView;
            string uriString = WebView.GetDecisionUri(decision);
            if (string.IsNullOrEmpty(uriString))
                return false;

            if (type == WebView.WebKitPolicyDecisionType.WEBKIT_POLICY_DECISION_TYPE_NEW_WINDOW_ACTION)
            {
                WebBrowserService.OpenBrowser(uriString);
                return false;
            }

            // Only internal URIs are handled here; returning true means this handler took the
            // navigation.
            Uri uri = new Uri(uriString);

            if (!NavigationInternalManager.IsInternal(uri)) { return false; }

            NavigationInternalManager.Navigate(Engine, uri);

            // After handling, the page load is stopped unless RefreshContent has just loaded new
            // content.
            if (!reloadPage)
                webview.StopLoading();

            reloadPage = false;

            return true;
        }
    }
}
