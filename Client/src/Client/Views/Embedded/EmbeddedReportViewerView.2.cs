/*
 * Shows an HTML report in an embedded WebKit web view, with refresh and save buttons above it. The
 * constructor builds the layout and loads the initial result's content. Refresh re-runs the report
 * descriptor with the current result's parameters and reloads the HTML. Save writes that same
 * content to a chosen file. The navigation policy handler sends new-window links to the external
 * browser and internal URIs to the navigation manager, using the reloadPage flag set by refresh.
 */
using Client.Controls;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using System;
using System.IO;

namespace Client.Views.Embedded
{
	public class EmbeddedReportViewerView : BaseEmbeddedView, IReportViewer
	{
        private readonly WebView webView;
        private readonly Button butRefresh;
        private readonly Button butSave;
        private ReportResult reportResult;
        /// <summary>
        /// Set to true by RefreshContent and cleared by the next internal navigation decision;
        /// while it is true, that decision does not stop the web view's loading.
        /// </summary>
        private bool reloadPage;
        /// <summary>
        /// No connection result is passed to the base; the displayed content comes from the report
        /// result instead.
        /// </summary>
        public EmbeddedReportViewerView(ReportDescriptor report, ReportResult result): base((EmbeddedConnectionResult)null)
        {
            ReportDescriptor = report;
            reportResult = result;

            webView = new WebView(false) { CacheModel = WebView.WebKitCacheModel.WEBKIT_CACHE_MODEL_DOCUMENT_VIEWER, Vexpand = true };
            webView.OnDecidePolicyHandler += WebViewOnOnDecidePolicyHandler;

            Box hBoxMain = new Box(Orientation.Vertical, 5) { Expand = true, Hexpand = true, Vexpand = true, BorderWidth = 5 }; //create main box
            Box hBox2 = new Box(Orientation.Vertical, 5) { Orientation = Orientation.Horizontal, BorderWidth = 5 };

            butRefresh = new Button() { Image = new Image(ImageResources.RibbonRefreshSmall), Relief = ReliefStyle.None, Halign = Align.Start };//create a refresh button in the top left corner
            butSave = new Button() { Image = new Image(ImageResources.RibbonSaveSmall), Relief = ReliefStyle.None, Halign = Align.Start };//create a save button in the top left corner

            //Add events
            AddButtonsEvents();

            Add(hBoxMain);

            hBox2.Add(butRefresh);
            hBox2.Add(butSave);

            // Add widget
            hBoxMain.Add(hBox2);
            hBoxMain.Add(webView);

            LoadText(reportResult.Content);
        }

        public ReportDescriptor ReportDescriptor { get; }

        public override string Title => ReportDescriptor.Name;

        public void RefreshContent()
        {
            // Re-runs the report with the parameters of the result being replaced.
            reportResult = ReportDescriptor.Refresh(reportResult.Parameters);
            webView.LoadHtml(reportResult.Content);
            reloadPage = true;
        }

        private void AddButtonsEvents()
        {
            butRefresh.Clicked += (sender, args) =>
            {
                RefreshContent();
            };

            butSave.Clicked += (sender, args) =>
            {
                var fileName = ReportDescriptor.Name + ".html";

                    UIManager.ShowSavePanel(FilterConsts.HTML_FILTER, fileName, (filePath) =>
                    {
                        // A null or empty path writes nothing.
                        if (string.IsNullOrEmpty(filePath))
                        {
                            return;
                        }

                        try
                        {
                            // Writes the latest result, so after a refresh the file matches what
                            // is shown; any write exception is shown as an error message instead
                            // of propagating.
                            File.WriteAllText(filePath, reportResult.Content);
                        }
                        catch (Exception ex)
                        {
                            UIManager.ShowErrorMessage(ex.Message);
                        }
                    });
            };
        }

        private void LoadText(string text)
        {
            webView.LoadHtml(text);
            webView.ShowAll();
        }

        /// <summary>
        /// Response decisions, empty URIs, new-window actions and non-internal URIs return false;
        /// only internal URIs are routed to the navigation manager and return true.
        /// </summary>
        private bool WebViewOnOnDecidePolicyHandler(IntPtr view, IntPtr decision, WebView.WebKitPolicyDecisionType type)
        {
            if (type == WebView.WebKitPolicyDecisionType.WEBKIT_POLICY_DECISION_TYPE_RESPONSE)
            {
                return false;
            }

            var decisionUri = WebView.GetDecisionUri(decision);

            if (string.IsNullOrEmpty(decisionUri))
            {
                return false;
            }

            if (type == WebView.WebKitPolicyDecisionType.WEBKIT_POLICY_DECISION_TYPE_NEW_WINDOW_ACTION)
            {
                WebBrowserService.OpenBrowser(decisionUri); 
                return false;
            }

            var uri = new Uri(decisionUri);

            if (!NavigationInternalManager.IsInternal(uri))
            {
                return false;
            }

            NavigationInternalManager.Navigate(uri, Engine);

            // After a refresh, the first internal decision navigates without stopping the load and
            // clears the flag; later internal decisions navigate and also stop the web view's
            // load.
            if (!reloadPage)
            {
                webView.StopLoading();
            }

            reloadPage = false;

            return true;
        }
    }
}
