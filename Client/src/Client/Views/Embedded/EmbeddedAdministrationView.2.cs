/*
 * Shows an administration overview and a security report in two notebook tabs that share one
 * WebView. Construction and every tab switch call Reload, which moves the WebView into the current
 * page and hands HTML generation to ThreadManager.Execute. The result is applied through
 * ThreadManager.Invoke only if no newer load has started since. The navigation policy handler
 * opens new-window requests in the external browser and passes internal URLs to
 * NavigationInternalManager. The reloadPage flag, set by RefreshContent, lets the web view's load
 * go on after the next internal navigation instead of being stopped.
 */
using System;
using System.IO;
using Client.Controls;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Action = System.Action;
using Widget = Gtk.Widget;

namespace Client.Views.Embedded
{
    public class EmbeddedAdministrationView : BaseEmbeddedView, IReportViewer
    {
#pragma warning disable 0649
        [Builder.Object] private readonly Notebook notebook;
#pragma warning restore 0649

        /// <summary>
        /// Empty tab pages; they only act as parents that the shared webView moves between.
        /// </summary>
        private readonly Box overviewBox = new Box(Orientation.Vertical, 5){ Visible = true, Expand = true };
        private readonly Box reportBox = new Box(Orientation.Vertical, 5) { Visible = true, Expand = true };
        private readonly ConnectionEngine engine;
        private readonly WebView webView;
        /// <summary>
        /// Set by RefreshContent and cleared by the policy handler after the next internal
        /// navigation it handles.
        /// </summary>
        private bool reloadPage;

        /// <summary>
        /// Incremented on every load so that only the most recent background result is shown.
        /// </summary>
        private int loadGeneration;

        /// <summary>
        /// Created lazily during the first report load and reused after that. RefreshContent uses
        /// the descriptor without a check, so it needs that load to have run first.
        /// </summary>
        private DataSourceSecurityReportDescriptor securityReportDescriptor;
        private ReportParameterInfo securityReportParameterInfo;

        public EmbeddedAdministrationView(EmbeddedConnectionResult embeddedConnectionResult, ConnectionEngine engine) : this(
            embeddedConnectionResult, engine, BuilderHelper.CreateBuilder())
        {
        }

        private EmbeddedAdministrationView(EmbeddedConnectionResult embeddedConnectionResult, ConnectionEngine engine, Builder builder)
            : base(embeddedConnectionResult, builder.GetRawOwnedObject("EmbeddedAdministrationView"))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.engine = engine;
            webView = new WebView(false) { Visible = true, Expand = true, CacheModel = WebView.WebKitCacheModel.WEBKIT_CACHE_MODEL_DOCUMENT_VIEWER };
            webView.OnDecidePolicyHandler += WebViewOnOnDecidePolicyHandler;

            // Overview is page 0 and the report is page 1; the async loader decides which HTML to
            // build by comparing the current page with reportBox.
            notebook.InsertPage(overviewBox, new Label(UIResources.gbOverview), 0);
            notebook.InsertPage(reportBox, new Label(UIResources.gbSecurityReport), 1);
            // Every tab switch regenerates the content; the call below fills the first page at
            // construction.
            notebook.SwitchPage += (o, args) => Reload();
            Reload();
        }

        private string DashboardHtml => AdministrationDashboardOverviewManager.DashboardHtml;

        #region IReportViewer

        public void RefreshContent()
        {
            // Unlike Reload, this refreshes on the calling thread and sets reloadPage so that the
            // next internal navigation is not stopped.
            var result = securityReportDescriptor.Refresh(securityReportParameterInfo);
            webView.LoadHtml(result.Content);
            reloadPage = true;
        }

        #endregion

        #region Method

        public void Reload()
        {
            // Does nothing when the current page is not a Container.
            if (!(notebook.CurrentPageWidget is Container currentPage))
                return;

            WidgetUtils.SwitchParent(webView, currentPage);
            LoadAdministrationDashboardOverviewAsync();
        }

        public void SaveAsAdministrationDashboardOverView()
        {
            UIManager.ShowSavePanel(new[] { ".htm" }, UIResources.lblAdministration + ".htm", file =>
            {
                // Adds .htm only when the chosen name has no extension: "admin" becomes
                // "admin.htm", while "admin.html" is kept. Write failures are only logged.
                if (string.IsNullOrEmpty(System.IO.Path.GetExtension(file)))
                    file += ".htm";
                try
                {
                    File.WriteAllText(file, DashboardHtml);
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }
            });
        }

        private void LoadAdministrationDashboardOverviewAsync()
        {
            // Each load takes a new number. If the user switches tabs twice, loads 1 and 2 start;
            // when load 1's HTML arrives after that, 1 != 2 and it is dropped, so older output
            // cannot overwrite newer output.
            int generation = ++loadGeneration;
            if (notebook.CurrentPageWidget == reportBox)
            {
                ThreadManager.Execute(() =>
                {
                    // The report objects are created inside the background work on first use, then
                    // reused by later loads and by RefreshContent.
                    if (securityReportParameterInfo == null)
                        securityReportParameterInfo = new ReportParameterInfo();

                    if (securityReportDescriptor == null)
                        securityReportDescriptor = new DataSourceSecurityReportDescriptor();

                    var securityReport = securityReportDescriptor.Generate();

                    ThreadManager.Invoke(() => { if (generation == loadGeneration) webView.LoadHtml(securityReport); });
                });
            }
            else
            {
                ThreadManager.Execute(() =>
                {
                    var defaultHtml = AdministrationDashboardOverviewManager.GenerateDashboardHtml();

                    ThreadManager.Invoke(() => { if (generation == loadGeneration) webView.LoadHtml(defaultHtml); });
                });
            }
        }

        #endregion

        #region Event

        private bool WebViewOnOnDecidePolicyHandler(IntPtr view, IntPtr decision, WebView.WebKitPolicyDecisionType type)
        {
            // Responses, empty URIs, new-window requests and non-internal URLs all return false;
            // only internal navigations reach the handling that returns true.
            if (type == WebView.WebKitPolicyDecisionType.WEBKIT_POLICY_DECISION_TYPE_RESPONSE)
                return false;

            var web = webView;
            var decisionUri = WebView.GetDecisionUri(decision);

            if (String.IsNullOrEmpty(decisionUri))
                return false;

            if (type == WebView.WebKitPolicyDecisionType.WEBKIT_POLICY_DECISION_TYPE_NEW_WINDOW_ACTION)
            {
                WebBrowserService.OpenBrowser(decisionUri);
                return false;
            }

            // new Uri throws UriFormatException for a URI that is not absolute.
            var url = new Uri(decisionUri);
            if (!NavigationInternalManager.IsInternal(url))
                return false;

            NavigationInternalManager.Navigate(engine, url);

            // Unless RefreshContent has just set reloadPage, the web view's own load is stopped
            // after the internal navigation. The flag lets only one navigation through and is
            // reset below.
            if (reloadPage==false)
                web.StopLoading();

            reloadPage = false;

            return true;
        }

            #endregion
    }
}
