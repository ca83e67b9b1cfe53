/*
 * Displays a generated report as HTML in an embedded WebKit view and lets the user print, refresh
 * and save it. The controller is created with a report descriptor and its first result.
 * AwakeFromNib attaches two delegates to the web view, sets the title and loads the result's HTML.
 * FrameLoadDelegate switches the container's processing state from load events.
 * FreeRdpPolicyDelegate catches clicked links whose host is one of the protocol handler names and
 * turns them into connection or data source selections on the main form instead of following them.
 */
using System;
using System.IO;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;
using WebKit;
using EngineCurrencyManager = Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedReportViewerViewController")]
    public class EmbeddedReportViewerViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// Set only by the report constructor; when the controller is built through the handle
        /// constructor it stays null and AwakeFromNib closes the view.
        /// </summary>
        readonly ReportDescriptor _report;
        /// <summary>
        /// Latest result of the report; ButRefreshClick replaces it and reuses its Parameters for
        /// each refresh.
        /// </summary>
        ReportResult _result;
        

        public EmbeddedReportViewerViewController(IntPtr handle) : base(handle)
        {
        }

        public EmbeddedReportViewerViewController(ReportDescriptor report, ReportResult result) : base(
            "EmbeddedReportViewerViewController")
        {
            _report = report;
            _result = result;
        }

        /// <summary>
        /// Hides the base View with a cast to the concrete view type; ButPrintClick uses it to
        /// reach the window.
        /// </summary>
        public new EmbeddedReportViewerView View => (EmbeddedReportViewerView) base.View;

        public override void AwakeFromNib()
        {
            // The delegates are attached before any HTML is loaded, so the load started below
            // reaches FrameLoadDelegate and links in the report pass through the policy delegate.
            webView.FrameLoadDelegate = new FrameLoadDelegate(this);
            webView.PolicyDelegate = new FreeRdpPolicyDelegate();

            if (_report == null)
            {
                Close();
                return;
            }

            // The title is set on both the controller and its embedded container.
            Text = _report.Title;
            EmbeddedContainer.StandardTitle = _report.Title;

            var content = _result.Content;
            webView.MainFrame.LoadHtmlString(content, null);

            base.AwakeFromNib();
        }

        [Outlet] private WebView webView { get; set; }

        [Action("butPrintClick:")]
        private void ButPrintClick(NSObject sender)
        {
            DialogHelper.ShowPrintWebViewPanel(webView.MainFrame.FrameView, View.Window);
        }

        [Action("butRefreshClick:")]
        private void ButRefreshClick(NSObject sender)
        {
            // Refresh gets the previous result's parameters, so the report is rebuilt with the
            // same inputs; _result is replaced even when nothing is reloaded below.
            _result = _report.Refresh(_result.Parameters);

            // New HTML is loaded only when the web view already holds a document and the refreshed
            // content is not null; otherwise the page keeps showing the earlier output.
            if (webView.MainFrameDocument != null)
            {
                if (_result.Content != null)
                {
                    webView.MainFrame.LoadHtmlString(_result.Content.ToNSString(), null);
                }
            }
        }

        [Action("butSaveClick:")]
        private void ButSaveClick(NSObject sender)
        {
            DialogHelper.ShowSavePanel(new []{"*.html"}, string.Empty, true, true, SaveReport, true, null);
        }

        /// <summary>
        /// Called by the save panel with the chosen path; it writes the bytes the main frame
        /// currently holds, decoded as UTF-8, rather than _result.Content, and File.WriteAllText
        /// overwrites an existing file.
        /// </summary>
        private void SaveReport(string fileName)
        {
            var html = new NSString(webView.MainFrame.DataSource.Data, NSStringEncoding.UTF8).ToString();
            File.WriteAllText(fileName, html);
        }

        private void ReleaseDesignerOutlets()
        {
            if (webView != null)
            {
                webView.Dispose();
                webView = null;
            }
        }

        private class FrameLoadDelegate : WebFrameLoadDelegate
        {
            private readonly EmbeddedReportViewerViewController _parent;

            public FrameLoadDelegate(EmbeddedReportViewerViewController parent)
            {
                _parent = parent;
            }

            /// <summary>
            /// Both callbacks ignore frames outside the main frame's tree; StartedProvisionalLoad
            /// turns processing on, FinishedLoad turns it off, and both do nothing when the
            /// controller has no container.
            /// </summary>
            public override void FinishedLoad(WebView sender, WebFrame forFrame)
            {
                if (sender.MainFrame.IsSameWebFrameOrChild(forFrame))
                {
                    if (_parent.EmbeddedContainer != null)
                    {
                        _parent.EmbeddedContainer.IsProcessing = false;
                    }
                }
            }

            public override void StartedProvisionalLoad(WebView sender, WebFrame forFrame)
            {
                if (sender.MainFrame.IsSameWebFrameOrChild(forFrame))
                {
                    if (_parent.EmbeddedContainer != null)
                    {
                        _parent.EmbeddedContainer.IsProcessing = true;
                    }
                }
            }
        }

        private class FreeRdpPolicyDelegate : WebPolicyDelegate
        {
            public override void DecidePolicyForNavigation(WebView webView, NSDictionary actionInformation, NSUrlRequest request, WebFrame frame, NSObject decisionToken)
            {
                // Only link clicks are routed to the connection handler; clicked protocol-handler
                // links are not followed, every other navigation is allowed afterwards.
                if (((NSNumber) actionInformation.ValueForKey((WebPolicyDelegate.WebActionNavigationTypeKey))).Int32Value == (int) WebNavigationType.LinkClicked)
                {
                    // HandleHyperLinkClickNavigation returns early for any other host, so ordinary
                    // links fall through to DecideUse unchanged.
                    var uri = new Uri(request.Url.ToString());
                    HandleHyperLinkClickNavigation(uri);
                    if (uri.Host == ProtocolHandlerManager.ProtocolHandlerName ||
                        uri.Host == ProtocolHandlerManager.ProtocolHandlerNameGateway)
                    {
                        WebView.DecideIgnore(decisionToken);
                        return;
                    }
                }

                WebView.DecideUse(decisionToken);
            }

            /// <summary>
            /// Uri.Query keeps its leading '?': for ?cmd=42 the split gives "?cmd" and "42", and
            /// trimming the first block returns "cmd"; a query with no '=' gives one block and
            /// returns empty.
            /// </summary>
            private string ExtractCommand(Uri urlParameter)

            {
                var blocks = urlParameter.Query.Split('=');
                if (ArrayUtils.IsNullOrEmpty(blocks) || blocks.Length < 2)
                {
                    return string.Empty;
                }

                return blocks[0].Trim('?');
            }

            /// <summary>
            /// Returns the text after the first '=' up to the next one: ?cmd=42 gives "42", but
            /// ?cmd=42&amp;x=1 gives "42&amp;x" because only '=' is split on.
            /// </summary>
            private string ExtractFirstValue(Uri urlParameter)
            {
                if (urlParameter == null)
                {
                    return string.Empty;
                }

                var blocks = urlParameter.Query.Split('=');
                if (ArrayUtils.IsNullOrEmpty(blocks) || blocks.Length < 2)
                {
                    return string.Empty;
                }

                return blocks[1];
            }

            private void HandleHyperLinkClickNavigation(Uri urlParameter)
            {
                if (urlParameter.Host != ProtocolHandlerManager.ProtocolHandlerName &&
                    urlParameter.Host != ProtocolHandlerManager.ProtocolHandlerNameGateway)
                {
                    return;
                }

                // All three start empty, so a link whose values cannot be extracted is stopped by
                // the empty check below.
                var command = String.Empty;
                var idParameter = String.Empty;
                var urlParameter2 = String.Empty;

                if (urlParameter.Host == ProtocolHandlerManager.ProtocolHandlerName)
                {
                    command = ExtractCommand(urlParameter);
                    idParameter = ExtractFirstValue(urlParameter);
                }

                // For gateway links the command is fixed and both the session id and the data
                // source value come from ProtocolHandlerManager helpers.
                if (urlParameter.Host == ProtocolHandlerManager.ProtocolHandlerNameGateway)
                {
                    command = Managers.ProtocolHandlerManager.ProtocolHandlerNameSessionUrl;
                    idParameter = Managers.ProtocolHandlerManager.ExtractSessionUrlOpenParameter(urlParameter);
                    urlParameter2 = Managers.ProtocolHandlerManager.ExtractDataSourceUrlOpenParameter(urlParameter);
                }

                if (command == string.Empty || idParameter == string.Empty)
                {
                    return;
                }

                if (urlParameter.Host == ProtocolHandlerManager.ProtocolHandlerName)
                {
                    // Only ConnectionCommand acts for the plain handler host; any other command is
                    // parsed and then dropped.
                    if (command == ProtocolHandlerManager.ConnectionCommand)
                    {
                        ((IConnectionSource) MainForm.Instance).SelectConnection(EngineCurrencyManager.DataSourceEngine.FindConnection(idParameter));
                    }
                }

                // Only gateway links continue: the data source is selected from urlParameter2
                // before the connection is looked up by id, and new Guid throws a FormatException
                // if that value is not a GUID string.
                if (urlParameter.Host != ProtocolHandlerManager.ProtocolHandlerNameGateway)
                {
                    return;
                }

                ((Daldevel.RemoteDesktopManager.Forms.IMainForm) MainForm.Instance).SelectDataSource(new Guid(urlParameter2));

                ((IConnectionSource) MainForm.Instance).SelectConnection(EngineCurrencyManager.DataSourceEngine.FindConnection(idParameter));
            }
        }
    }
}
