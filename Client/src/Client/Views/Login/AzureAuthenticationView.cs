/*
 * Shows a modal dialog that hosts an embedded web view for an Azure sign-in page and reports each
 * loaded page to listeners through the IWebUI events. Open sets the dialog's parent window, loads
 * the URL and blocks in Run until the dialog is answered. After each finished load, ChangedHandler
 * asks the page for its full HTML, and JsReadyHandler passes that HTML and the page URI to
 * OnNavigating. If a load fails, the last captured HTML is sent with the failed URI and the dialog
 * closes. When Run returns, the dialog is unregistered and disposed, and then OnClosing is raised.
 */
using Client.Controls;
using Client.Helpers;
using Daldevel.ADAL;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;

namespace Client.Views.Login
{
    /// <summary>
    /// Two fields carry state between the web view callbacks: lastHtml is set from script results
    /// and lastUri is set on each load event.
    /// </summary>
    public class AzureAuthenticationView : Dialog, IWebUI
    {
        public event WebUIDelegate OnClosing;

        public event WebUINavigationDelegate OnNavigating;
 
        public bool Canceled { get; private set; }
        
#pragma warning disable 0649, 0169
        [Builder.Object] private readonly Box vbox;
#pragma warning restore 0649, 0169

        private readonly WebView webView;
        private string lastHtml;
        private string lastUri;
        
        public AzureAuthenticationView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private AzureAuthenticationView(Builder builder) : base(builder.GetRawOwnedObject(nameof(AzureAuthenticationView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            this.webView = new WebView(false);
            this.webView.OnLoadChanged += this.ChangedHandler;
            this.webView.OnLoadFailed += this.FailedHandler;
            this.webView.OnJsReadyHandler += JsReadyHandler;
            this.webView.AcceptCookies();
            this.vbox.PackStart(this.webView, true, true, 0);

            // The splash screen is hidden so it is not left over the sign-in dialog.
            SplashScreenManager.HideSplashScreen();
        }
        
        public void Close()
        {
            this.Respond(ResponseType.Accept);
        }
        
        public void Open(string url)
        {
            this.TransientFor = UIManager.GetCurrentModalWindow();
            UIManager.RegisterModalWindow(this);
            
            this.webView.Open(url);
            this.ShowAll();
            
            try
            {
                // Only an Accept response counts as not canceled, so Close and FailedHandler both
                // end without Canceled set, and any other way of ending Run sets it.
                this.Canceled = this.Run() != (int)ResponseType.Accept;
            }
            finally
            {
                UIManager.UnregisterModalWindow();
                this.Dispose();
                this.OnClosing?.Invoke(this);
            }
        }
        
        private bool ChangedHandler(IntPtr webview, WebView.WebKitLoadEvent loadEvent, IntPtr user_data)
        {
            // The page markup is requested only after a load finishes; the result comes back
            // through JsReadyHandler.
            if (loadEvent == WebView.WebKitLoadEvent.WEBKIT_LOAD_FINISHED)
            {
                var script = "document.documentElement.outerHTML.toString()";
                this.webView.ExecuteJavaScript(script);
            }
            
            // This runs for every load event, so lastUri holds the URI at the most recent load
            // event, which JsReadyHandler pairs with the HTML.
            this.lastUri = this.webView.GetUri();
            return true;
        }

        private bool FailedHandler(string failedUri, string message)
        {
            // Listeners are told about the failed URI only if some page HTML has already been
            // captured; the dialog closes in either case.
            if (!string.IsNullOrEmpty(this.lastHtml))
            {
                this.OnNavigating?.Invoke(this, new Uri(failedUri), this.lastHtml);
            }
            
            this.Close();
            return true;
        }

        private void JsReadyHandler()
        {
            this.lastHtml = this.webView.GetJavaScriptRespond();
            this.OnNavigating?.Invoke(this, new Uri(this.lastUri), this.lastHtml);
        }
    }
}
