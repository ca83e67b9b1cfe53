/*
 * Shows a report's HTML in an embedded web view, with a toolbar holding refresh and save buttons.
 * Refresh runs the report again with the parameters of the current result and reloads the page.
 * Save writes the current result's HTML to a file the user picks. A navigation policy handler
 * sends new-window links to the external browser and internal links to the app's navigation
 * manager, and the reloadPage flag lets one internal load go through after a refresh.
 */
using System;
using System.IO;
using Client.Controls;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Models;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Action = System.Action;

namespace Client.Views.Embedded
{
    public class EmbeddedReportViewerView : BaseEmbeddedView, IReportViewer
    {
        private readonly WebView webView;

        private readonly Button butRefresh;
        private readonly Button butSave;

        /// <summary>
        /// Latest report result; RefreshContent replaces it, and Save writes its Content, so a save
        /// after a refresh stores the refreshed HTML.
        /// </summary>
        private ReportResult reportResult;
        /// <summary>
        /// Set by RefreshContent and cleared by the next internal navigation decision, so that
        /// decision does not call StopLoading.
        /// </summary>
        private bool reloadPage;

        public EmbeddedReportViewerView(ReportDescriptor report, ReportResult result) : base(null)
        {
            ReportDescriptor = report;
            reportResult = result;

            webView = new WebView()
            {
                CacheModel = WebView.WebKitCacheModel.WEBKIT_CACHE_MODEL_DOCUMENT_VIEWER,
                Vexpand = true
            };

            webView.OnDecidePolicyHandler += WebViewOnOnDecidePolicyHandler;

            var mainBox = new Box(Orientation.Vertical, 5)
            {
                Expand = true,
                Hexpand = true,
                Vexpand = true,
                BorderWidth = 5
            };
            // The initializer's Orientation overrides the constructor's Vertical argument, so the
            // two buttons sit side by side.
            var toolbar = new Box(Orientation.Vertical, 5)
            {
                Orientation = Orientation.Horizontal,
                BorderWidth = 5
            };

            butRefresh = new Button()
            {
                Image = new Image(ImageResources.GetSvgSmallImage(SvgNames.Refresh, ImagePaletteType.DarkIcon)),
                Relief = ReliefStyle.None,
                Halign = Align.Start,
            };
            butSave = new Button()
            {
                Image = new Image(ImageResources.GetSvgSmallImage(SvgNames.Save, ImagePaletteType.DarkIcon)),
                Relief = ReliefStyle.None,
                Halign = Align.Start,
            };

            AddButtonsEvents();

            Add(mainBox);
            toolbar.Add(butRefresh);
            toolbar.Add(butSave);
            mainBox.Add(toolbar);
            mainBox.Add(webView);
            // Shows the initial content, so the result passed to the constructor must not be null.
            LoadText(reportResult.Content);
        }

        public ReportDescriptor ReportDescriptor { get; }

        public override string Title => ReportDescriptor.Name;

        public void RefreshContent()
        {
            // Reuses the previous result's parameters, so a refresh gives fresh data for the same
            // inputs.
            reportResult = ReportDescriptor.Refresh(reportResult.Parameters);
            webView.LoadHtml(reportResult.Content);
            reloadPage = true;
        }


        private void AddButtonsEvents()
        {
            butRefresh.Clicked += (sender, args) => { RefreshContent(); };
            butSave.Clicked += (sender, args) =>
            {
                // For a report named Sales, the suggested file name is Sales.html.
                var fileName = ReportDescriptor.Name + ".html";
                UIManager.ShowSavePanel(FilterConsts.HTML_FILTER, fileName, filePath =>
                {
                    // An empty path means the dialog was cancelled, so nothing is written.
                    if (string.IsNullOrEmpty(filePath))
                    {
                        return;
                    }

                    try
                    {
                        File.WriteAllText(filePath, reportResult.Content);
                    }
                    catch (Exception e)
                    {
                        // A write failure, such as a denied path, is shown to the user instead of
                        // being thrown.
                        UIManager.ShowErrorMessage(e.Message);
                    }
                });
            };
        }

        private void LoadText(string text)
        {
            webView.LoadHtml(text);
            webView.ShowAll();
        }
        
        private bool WebViewOnOnDecidePolicyHandler(IntPtr view, IntPtr decision, WebView.WebKitPolicyDecisionType type)
        {
            // Response decisions are left to the default handling; only navigation and new-window
            // actions are routed below.
            if(type == WebView.WebKitPolicyDecisionType.WEBKIT_POLICY_DECISION_TYPE_RESPONSE)
                return false;

            var url = WebView.GetDecisionUri(decision);

            if (string.IsNullOrEmpty(url))
                return false;	
            
            
            // Links that ask for a new window open in the external browser instead of in this
            // panel.
            if (type == WebView.WebKitPolicyDecisionType.WEBKIT_POLICY_DECISION_TYPE_NEW_WINDOW_ACTION)
                WebBrowserService.OpenBrowser(url);
            else
            {
                //link should open onto the same panel instance
                var uri = new Uri(url);
                if(NavigationInternalManager.IsInternal(uri))
                {
                    NavigationInternalManager.Navigate(Engine, uri);
                    // Unless a refresh is pending, the embedded view stops loading because the
                    // navigation manager has already handled the internal link.
                    if (!reloadPage)
                        webView.StopLoading();
                    reloadPage = false;
                }
            }

            // The handler returns false on every path, so StopLoading is its only way of blocking
            // a load.
            return false;
        }
    }
}
