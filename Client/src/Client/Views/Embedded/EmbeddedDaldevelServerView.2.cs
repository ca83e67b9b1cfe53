/*
 * Embeds a web view of a data source's server pages, titled as its security dashboard. The
 * constructor adds two page scripts: one at document start sets the kiosk class and the dark-theme
 * class to match the client theme, and one at document end copies the data source's access,
 * identity and refresh tokens into sessionStorage. Every load goes through Navigate, which checks
 * the login state on a background task and then, on the UI thread, either opens the address or
 * shows a local error page. That page posts "reload" to the native listener, and the handler
 * answers by navigating again to the last tracked server address. The navigation handler tracks
 * that address and turns a logout into a fresh Navigate; new-window requests go to the system
 * browser.
 */
using System;
using Client.Controls;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.ApiWrapper;
using Daldevel.Utils;
using Gtk;
using System.Threading.Tasks;
using System.Threading;
using System.Diagnostics;

namespace Client.Views.Embedded
{
    public class EmbeddedDaldevelServerView : BaseEmbeddedView
    {        
        private readonly RDMSConnectionDataSource dataSource;
        private readonly WebView webView;

        private Uri serverUri;

        public EmbeddedDaldevelServerView(RDMSConnectionDataSource dataSource, string url) : base(null)
        {
            this.dataSource = dataSource;

            // Close is called; with no data source construction stops here, since the scripts
            // below read dataSource without a null check.
            if (this.dataSource == null || !this.dataSource.IsReady)
            {
                base.Close();

                if (this.dataSource == null)
                {
                    return;
                }
            }

            this.webView = new WebView()
            {
                Visible = true,
                Vexpand = true,
                Hexpand = true,
            };

            // Keys use the last segment of the server path and are filled after the document
            // loads, on the server's host only; the storage is cleared first so old tokens are not kept.
            string serverHost = Uri.TryCreate(dataSource.Server, UriKind.Absolute, out Uri serverAddress) ? serverAddress.Authority : string.Empty;
            // Authority is host plus any non-default port, as location.host is, so the check
            // matches the server's own pages. For a server path ending in /abc the keys read
            // abc--web-injected-access_token and so on.
            this.webView.AddScript(@$"if (location.host === '{serverHost}') {{
sessionStorage.clear();
sessionStorage.setItem('{dataSource.Server.Split('/')[^1]}--web-injected-access_token', '{dataSource.TokenStore.AccessToken}');
sessionStorage.setItem('{dataSource.Server.Split('/')[^1]}--web-injected-id_token', '{dataSource.TokenStore.IdentityToken}');
sessionStorage.setItem('{dataSource.Server.Split('/')[^1]}--web-injected-refresh_token', '{dataSource.TokenStore.RefreshToken}');
}}", WebView.WebKitUserContentInjectedFrames.WEBKIT_USER_CONTENT_INJECT_TOP_FRAME, WebView.WebKitUserScriptInjectionTime.WEBKIT_USER_SCRIPT_INJECT_AT_DOCUMENT_END, null, null);

            // Running at document start puts the classes in place before the page renders;
            // dark-theme is always removed first and added back only under the dark client theme.
            this.webView.AddScript(@$"document.documentElement.classList.remove('dark-theme');
document.documentElement.classList.add('kiosk'{(ThemeManager.Theme == Daldevel.RemoteDesktopManager.WindowsUITheme.Dark ? ", 'dark-theme'" : string.Empty)})", WebView.WebKitUserContentInjectedFrames.WEBKIT_USER_CONTENT_INJECT_TOP_FRAME, WebView.WebKitUserScriptInjectionTime.WEBKIT_USER_SCRIPT_INJECT_AT_DOCUMENT_START, null, null);

            this.webView.OnDecidePolicyHandler += WebViewOnOnDecidePolicyHandler;
            this.webView.OnDecidePolicyForNewWindowActionHandler += WebViewOnOnDecideNewWindowPolicyHandler;

            // The name must match window.webkit.messageHandlers.nativeListener, which the error
            // page posts to.
            this.webView.RegisterScriptMessageHandler("nativeListener");
            this.webView.OnScriptMessageReceivedHandler += WebViewOnOnScriptMessageReceivedHandler;

            this.Add(this.webView);

            // A url that does not start with "http" is appended to the server address as it is,
            // with no separator added between them.
            this.serverUri = url.StartsWith("http", StringComparison.Ordinal) ? new Uri(url) : new Uri(this.dataSource.Server + url);
            Navigate(this.serverUri?.ToString());
        }

        /// <summary>
        /// The null-conditional keeps Title usable on a view built without a data source.
        /// </summary>
        public override string Title => $"{this.dataSource?.Name} - {UIResources.lblSecurityDashboard}";

        public override void Close()
        {
            // A view built without a data source has no web view.
            if (this.webView != null)
            {
                // Handlers and scripts are removed before base.Close so nothing calls back into a
                // closed view.
                this.webView.OnDecidePolicyHandler -= WebViewOnOnDecidePolicyHandler;
                this.webView.OnDecidePolicyForNewWindowActionHandler -= WebViewOnOnDecideNewWindowPolicyHandler;
                this.webView.OnScriptMessageReceivedHandler -= WebViewOnOnScriptMessageReceivedHandler;
                this.webView.UnregisterAllScriptMessageHandlers();
                this.webView.RemoveAllScripts();
            }

            base.Close();
        }

        /// <summary>
        /// CheckDataSourceLoginState blocks on reconnects and delays, so it runs through Task.Run
        /// and only the result is handed back to the UI thread. A faulted or cancelled check counts
        /// as a failed login and shows the error page.
        /// </summary>
        private void Navigate(string urlNav)
        {
            if (string.IsNullOrEmpty(urlNav))
            {
                return;
            }

            Task.Run(() => CheckDataSourceLoginState()).ContinueWith(task => ThreadManager.Invoke(() =>
            {
                if (task.Status != TaskStatus.RanToCompletion || !task.Result)
                {
                    ShowError();
                    return;
                }

                this.webView.Open(urlNav);
            }));
        }

        private void ShowError()
        {
            // The page uses the client's form and text colours. It asks for a reload by itself
            // after 10000 ms, on F5 with or without Ctrl, or on Ctrl+R; the retry button is
            // hidden, so clicking it needs the button to be shown first.
            this.webView.LoadHtml($@"
<html>
<style>
html {{
    background-color: {ColorTranslator.ToHtml(ThemeManager.FormBackColor)};
    color: {ColorTranslator.ToHtml(ThemeManager.TextForeColor)} ;
}}
</style>
<center><h3>{string.Format(MsgResources.TheCurrentDatasourceIsUnavailableX, dataSource.Name)}</h3>
<button id='retryButton' hidden>{UIResources.butRetry}</button></center>
<script>
function postMessage(message) {{
    console.log(message);
    window.webkit.messageHandlers.nativeListener.postMessage(message);
}}

setTimeout(() => postMessage('reload'),  10000);

document.addEventListener('keydown', function(event) {{
  if ((event.key === 'F5') || (event.key === 'F5' && event.ctrlKey) || ((event.key === 'r' || event.key === 'R') && event.ctrlKey)) {{
        event.preventDefault();
        postMessage('reload');
  }} 
}});

const retryButton = document.getElementById('retryButton');
retryButton.addEventListener('click', function() {{
    postMessage('reload');
  }});

</script></html>");
        }

        /// <summary>
        /// Makes up to three attempts and stops at the first that reports a login. The first
        /// attempt only asks IsLogged; the second and third first run a silent reconnect and wait 2
        /// seconds, so a failing check waits for two reconnects plus 4 seconds. A web client is
        /// fetched anew each attempt and a missing one ends the check with false.
        /// </summary>
        private bool CheckDataSourceLoginState()
        {
            if (!this.dataSource.IsReady)
            {
                return false;
            }

            bool isLoggedIn = false;

            for (int count = 0; count < 3 && !isLoggedIn; count++)
            {
                var client = this.dataSource?.Client?.GetWebClient();

                if (client is null)
                {
                    return false;
                }

                if (count > 0)
                {
                    // ReSharper disable once MethodSupportsCancellation
                    client.TrySilentReconnect(CancellationToken.None).Wait();
                    Task.Delay(TimeSpan.FromSeconds(2)).Wait();
                }

                InfoDataEntity<bool> isLogged = client.IsLogged();

                // A null reply counts as not logged in.
                isLoggedIn = isLogged is not null && isLogged.Data;
            }

            return isLoggedIn;
        }

        /// <summary>
        /// Only navigation actions are looked at; returning false lets WebKit continue with its
        /// default decision.
        /// </summary>
        private bool WebViewOnOnDecidePolicyHandler(IntPtr view, IntPtr decision, WebView.WebKitPolicyDecisionType type)
        {
            if (type != WebView.WebKitPolicyDecisionType.WEBKIT_POLICY_DECISION_TYPE_NAVIGATION_ACTION)
            {
                return false;
            }

            string uriNav = WebView.GetDecisionUri(decision);

            if (string.IsNullOrEmpty(uriNav))
            {
                return false;
            }

            // A logout never leaves the view: loading stops and Navigate returns to the last
            // tracked page, which re-runs the login check and shows the error page if the session
            // is gone. Returning true marks the decision as handled.
            if (uriNav.Contains("api/connect/logout"))
            {
                this.webView.StopLoading();
                Navigate(this.serverUri?.AbsoluteUri);
                return true;
            }

            // Every other navigation except about:blank becomes the page that a reload or logout
            // returns to.
            if (!uriNav.Contains("about:blank"))
            {
                this.serverUri = new Uri(uriNav);
            }

            return false;
        }

        /// <summary>
        /// Nothing opens inside the client: http and https targets go to the desktop's default
        /// handler through xdg-open and other schemes are dropped, and no web view handle is
        /// returned.
        /// </summary>
        private IntPtr WebViewOnOnDecideNewWindowPolicyHandler(IntPtr view, IntPtr decision, WebView.WebKitNavigationType type)
        {
            string uri = WebView.GetNavigationRequestUri(decision);

            if (Uri.TryCreate(uri, UriKind.Absolute, out Uri target) &&
                (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start("xdg-open", new[] { target.AbsoluteUri });
            }

            return IntPtr.Zero;
        }

        private void WebViewOnOnScriptMessageReceivedHandler(IntPtr contentManager, IntPtr result)
        {
            string message = WebView.GetJavascriptResultMessage(result);

            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            // Every other message is ignored. Navigate is queued on the UI thread, since this call
            // can come from the script side.
            if (message == "reload")
            {
                ThreadManager.Invoke(() => Navigate(this.serverUri?.AbsoluteUri));
            }
        }
    }
}
