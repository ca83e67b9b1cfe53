/*
 * Hosts the server's web dashboard in a WebKit view. It signs the page in by writing the data
 * source's access, identity and refresh tokens into session storage, and applies the app theme
 * through injected scripts. Every navigation goes through Navigate, which confirms the login on a
 * worker thread and then, on the UI thread, opens the page or shows a local error page. The policy
 * handler records each page visited in serverUri. Logout requests and reload messages from the
 * error page both send the view back to that address, so the login check runs again. Links that
 * ask for a new window are handed to xdg-open instead of opening inside the view.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Client.Controls;
using Client.Utils;
using Daldevel.RemoteDesktopManager;

using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Extensions;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.ApiWrapper;

namespace Client.Views.Embedded;

public class EmbeddedDaldevelServerView : BaseEmbeddedView
{
    private readonly RDMSConnectionDataSource dataSource;

    private readonly WebView webView;

    /// <summary>
    /// Last address the view navigated to; reloads and logout send the view back here.
    /// </summary>
    private Uri serverUri;

    public EmbeddedDaldevelServerView(RDMSConnectionDataSource dataSource, string url) : base(null)
    {
        this.dataSource = dataSource;

        // A data source that isn't ready still gets its view, whose error page retries. With no
        // data source construction stops here, since the scripts below read it.
        if (this.dataSource is null || !this.dataSource.IsReady)
        {
            base.Close();

            if (this.dataSource is null)
            {
                return;
            }
        }

        this.webView = new WebView(false) { Visible = true, Vexpand = true, Hexpand = true };

        // The tokens are written on the server's host only.
        this.webView.AddScript(string.Format("if (location.host === '{4}') {{\nsessionStorage.clear();\nsessionStorage.setItem('{0}--web-injected-access_token', '{1}');\nsessionStorage.setItem('{0}--web-injected-id_token', '{2}');\nsessionStorage.setItem('{0}--web-injected-refresh_token', '{3}');\n}}",
           dataSource.Server.Split('/')[^1],
           dataSource.TokenStore.AccessToken,
           dataSource.TokenStore.IdentityToken,
           dataSource.TokenStore.RefreshToken,
           Uri.TryCreate(dataSource.Server, UriKind.Absolute, out Uri serverAddress) ? serverAddress.Authority : string.Empty),
            WebView.WebKitUserContentInjectedFrames.WEBKIT_USER_CONTENT_INJECT_TOP_FRAME,
            WebView.WebKitUserScriptInjectionTime.WEBKIT_USER_SCRIPT_INJECT_AT_DOCUMENT_END);

        // The class list always ends with kiosk, and also with dark-theme only when the app theme
        // is Dark.
        this.webView.AddScript("document.documentElement.classList.remove('dark-theme');\ndocument.documentElement.classList.add('kiosk'" + (ThemeManager.Theme is WindowsUITheme.Dark ? ", 'dark-theme'" : string.Empty) + ")",
            WebView.WebKitUserContentInjectedFrames.WEBKIT_USER_CONTENT_INJECT_TOP_FRAME,
            WebView.WebKitUserScriptInjectionTime.WEBKIT_USER_SCRIPT_INJECT_AT_DOCUMENT_START);

        this.webView.OnDecidePolicyHandler += this.WebViewOnOnDecidePolicyHandler;
        this.webView.OnDecidePolicyForNewWindowActionHandler += this.WebViewOnOnDecideNewWindowPolicyHandler;

        // The name has to match window.webkit.messageHandlers.nativeListener, through which the
        // error page's script posts 'reload'.
        this.webView.RegisterScriptMessageHandler("nativeListener");
        this.webView.OnScriptMessageReceivedHandler += this.WebViewOnOnScriptMessageReceivedHandler;

        this.Add(this.webView);

        this.serverUri = url.StartsWith("http", StringComparison.Ordinal) ? new Uri(url) : new Uri(this.dataSource.Server + url);
        this.Navigate(this.serverUri?.ToString());
    }

    public override string Title => this.dataSource?.Name + " - " + UIResources.lblSecurityDashboard;

    public override void Close()
    {
        // Handlers and injected scripts are detached before base.Close so no callback reaches a
        // closed view. A view built without a data source has no web view.
        if (this.webView is not null)
        {
            this.webView.OnDecidePolicyHandler -= this.WebViewOnOnDecidePolicyHandler;
            this.webView.OnDecidePolicyForNewWindowActionHandler -= this.WebViewOnOnDecideNewWindowPolicyHandler;
            this.webView.OnScriptMessageReceivedHandler -= this.WebViewOnOnScriptMessageReceivedHandler;

            this.webView.UnregisterAllScriptMessageHandlers();
            this.webView.RemoveAllScripts();
        }

        base.Close();
    }

    private void Navigate(string urlNav)
    {
        if (string.IsNullOrEmpty(urlNav))
        {
            return;
        }

        // Login is checked before every navigation, off the UI thread. When it fails, the error
        // page is shown instead.
        Task.Run(() => this.CheckDataSourceLoginState()).ContinueWith(task => ThreadManager.Invoke(() =>
        {
            // A check that threw leaves the task faulted, so Result is read only after
            // RanToCompletion; both a fault and a false result show the error page.
            if (task.Status != TaskStatus.RanToCompletion || !task.Result)
            {
                this.ShowError();
                return;
            }

            this.webView.Open(urlNav);
        }));
    }

    private void ShowError()
    {
        // The page uses the theme's form and text colors. Its script posts 'reload' ten seconds
        // after loading, on F5 or Ctrl+R, and when the hidden retry button is clicked. While the
        // login check keeps failing, each reload shows this page again, so retries repeat about
        // every ten seconds plus the time the check takes.
        this.webView.LoadHtml($$"""

<html>
<style>
html {
    background-color: {{Daldevel.Drawing.ColorTranslator.ToHtml(ThemeManager.FormBackColor)}};
    color: {{Daldevel.Drawing.ColorTranslator.ToHtml(ThemeManager.TextForeColor)}} ;
}
</style>
<center><h3>{{string.Format(MsgResources.TheCurrentDatasourceIsUnavailableX, this.dataSource.Name)}}</h3>
<button id='retryButton' hidden>{{UIResources.butRetry}}</button></center>
<script>
function postMessage(message) {
    console.log(message);
    window.webkit.messageHandlers.nativeListener.postMessage(message);
}

setTimeout(() => postMessage('reload'),  10000);

document.addEventListener('keydown', function(event) {
  if ((event.key === 'F5') || (event.key === 'F5' && event.ctrlKey) || ((event.key === 'r' || event.key === 'R') && event.ctrlKey)) {
        event.preventDefault();
        postMessage('reload');
  } 
});

const retryButton = document.getElementById('retryButton');
retryButton.addEventListener('click', function() {
    postMessage('reload');
  });

</script></html>
""");
    }

    private bool CheckDataSourceLoginState()
    {
        if (!this.dataSource.IsReady)
        {
            return false;
        }

        var check = false;

        // There are at most three attempts. The first only asks IsLogged, while the second and
        // third first try a silent reconnect and wait two seconds, so a check that fails every
        // attempt waits at least four seconds. The blocking Wait calls run on the worker thread
        // started in Navigate.
        for (var i = 0; i < 3 && !check; i++)
        {
            var client = this.dataSource?.Client?.GetWebClient();

            if (client is null)
            {
                return false;
            }

            if (i > 0)
            {
                client.TrySilentReconnect(CancellationToken.None).Wait();
                Task.Delay(2000).Wait();
            }

            var info = client.IsLogged();

            // A missing result or missing Data counts as not logged in and moves on to the next
            // attempt.
            check = info?.Data ?? false;
        }

        return check;
    }

    private bool WebViewOnOnDecidePolicyHandler(IntPtr view, IntPtr decision, WebView.WebKitPolicyDecisionType type)
    {
        // Only navigation actions are examined; other decision types and empty URIs return false
        // without any change.
        if (type != WebView.WebKitPolicyDecisionType.WEBKIT_POLICY_DECISION_TYPE_NAVIGATION_ACTION)
        {
            return false;
        }

        var uri = WebView.GetDecisionUri(decision);

        if (string.IsNullOrEmpty(uri))
        {
            return false;
        }

        // Logout is matched as a substring anywhere in the URI. The load is stopped and the view
        // returns to the last recorded page, which reruns the login check and shows the error page
        // if the session is gone.
        if (uri.Contains("api/connect/logout"))
        {
            this.webView.StopLoading();
            this.Navigate(this.serverUri?.AbsoluteUri);
            return true;
        }

        // about:blank loads are not recorded, so serverUri keeps the last real page.
        if (!uri.Contains("about:blank"))
        {
            this.serverUri = new Uri(uri);
        }

        return false;
    }

    private IntPtr WebViewOnOnDecideNewWindowPolicyHandler(IntPtr view, IntPtr decision, WebView.WebKitNavigationType type)
    {
        // Every new-window request goes to xdg-open and returns IntPtr.Zero; a null URI is passed
        // as an empty argument.
        var uri = WebView.GetNavigationRequestUri(decision);

        Process.Start("xdg-open", new[] { uri ?? string.Empty });
        return IntPtr.Zero;
    }

    private void WebViewOnOnScriptMessageReceivedHandler(IntPtr contentManager, IntPtr result)
    {
        var scriptMessage = WebView.GetJavascriptResultMessage(result);

        if (string.IsNullOrEmpty(scriptMessage))
        {
            return;
        }

        // Only 'reload' is acted on; any other message is ignored.
        if (scriptMessage == "reload")
        {
            ThreadManager.Invoke(() =>
            {
                this.Navigate(this.serverUri?.AbsoluteUri);
            });
        }
    }
}
