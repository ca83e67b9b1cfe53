/*
 * Runs a single sign-on login inside an embedded web view and extracts an access token by two
 * routes, each of which ends by closing the modal dialog. Finished page loads on the login host
 * are dispatched by path. An already-logged-in page is read for a token field, or its token button
 * is clicked. An auth/continue page gets a script that clicks through the page and later posts
 * 'reload'. Any other page triggers a cookie request. The cookie result either redirects to the
 * already-logged-in page or runs a fetch script that posts the token back over the nativeListener
 * channel to OnMessageReceived. A JavaScript error cancels the dialog.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using static Client.Views.Controls.WebView;

namespace Client.Views.Login
{
    internal class SecretServerSSOLoginView : BaseModalDialog
    {
        [UI] private readonly Box vbox;

        private readonly WebView webView;

        private readonly Uri uri;

        /// <summary>
        /// Set by either token route. It is null when no token has been obtained, and it can also
        /// be null after a parse that yields nothing.
        /// </summary>
        public SecretServerTokenInfo AccessTokenInfo { get; private set; }

        public SecretServerSSOLoginView(Uri url) : this(url, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Detaches every handler and the script channel attached in the constructor before it
        /// disposes the web view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                webView.OnLoadChanged -= ChangedHandler;
                webView.OnJsErrorHandler -= JsErrorHandler;
                webView.UnregisterAllScriptMessageHandlers();
                webView.OnCookieReceived -= CheckForToken;
                webView.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The handlers and the nativeListener script channel are registered before the page opens.
        /// Both injected scripts post on this same channel name.
        /// </summary>
        private SecretServerSSOLoginView(Uri url, Builder builder) : base(builder.GetRawOwnedObject("SecretServerSSOLoginView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            uri = url;
            webView = new WebView(false);
            webView.OnLoadChanged += ChangedHandler;
            webView.OnJsErrorHandler += JsErrorHandler;
            webView.RegisterScriptMessageHandler("nativeListener", OnMessageReceived);
            webView.OnCookieReceived += CheckForToken;
            webView.AcceptCookies();
            vbox.PackStart(webView, true, true, 0);
            webView.Open(uri.ToString());
            ShowAll();
        }

        /// <summary>
        /// Receives strings posted by the injected scripts. 'reload' reopens the start address.
        /// Anything else is treated as the fetch script's output, which is access token, refresh
        /// token and expiry joined by colons, or an empty string on failure. The dialog answers Ok
        /// even when parsing gives null, so callers must check AccessTokenInfo. Only an exception
        /// gives Cancel.
        /// </summary>
        void OnMessageReceived(IntPtr contentManager, IntPtr result)
        {
            LogManager.LogDebug("Delinea SSO: receiving token", DebugLevel.Trace);

            try
            {
                string tokenResult = GetJavascriptResultMessage(result);

                //reloading the page didn't trigger every time properly
                if (tokenResult == "reload")
                    webView.Open(uri.ToString());
                else
                {
                    LogManager.LogDebug("Delinea SSO: read cloud token.", DebugLevel.Trace);
                    AccessTokenInfo = SecretServerTokenInfo.FromDelimitedString(tokenResult);
                    
                    if (AccessTokenInfo ==  null)
                    {
                        LogManager.LogDebug($"Delinea SSO: Failed to parse token", DebugLevel.Trace);
                        Respond(ResponseType.Ok);
                        return;
                    }
                        
                    LogManager.LogDebug($"Delinea SSO: Parsed token, Expires: {AccessTokenInfo.ValidForSeconds}", DebugLevel.Trace);
                    Respond(ResponseType.Ok);
                }
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e, false, true);
                Respond(ResponseType.Cancel);
            }
        }

        /// <summary>
        /// Loads are ignored until they finish. An address that cannot be parsed is logged and the
        /// handler returns false.
        /// </summary>
        private bool ChangedHandler(IntPtr webview, WebKitLoadEvent loadEvent, IntPtr userData)
        {
            if (loadEvent != WebKitLoadEvent.WEBKIT_LOAD_FINISHED)
            {
                return true; //keep handler registered
            }

            Uri currentUrl;

            try
            {
                currentUrl = new Uri(webView.GetUri());
            }
            catch (UriFormatException e)
            {
                LogManager.LogDebug(e, false, true);
                return false; //unregister handler
            }

            LogManager.LogDebug($"Delinea SSO navigating to {currentUrl}", DebugLevel.Trace);

            // This is a substring test of the page host against the whole start address text. A
            // page whose host does not appear there is left alone.
            if (!uri.ToString().Contains(currentUrl.IdnHost))
                return false;

            if (currentUrl.AbsolutePath.Contains("AlreadyLoggedIn"))
            {
                // The field value comes back JSON-encoded, so an empty field reads as two quote
                // characters. That result and an empty one both mean no token exists yet, and the
                // page's token button is clicked to produce one.
                var result = webView.EvaluateJavaScript("document.getElementById('TokenBlobField').value;", out var error);

                if (!string.IsNullOrEmpty(error))
                {
                    LogManager.LogDebug(error, DebugLevel.Trace);
                    return false; //unregister handler
                }

                if (string.IsNullOrEmpty(result) || result == "\"\"")
                {
                    LogManager.LogDebug("Delinea SSO: no token generated yet.", DebugLevel.Trace);
                    webView.ExecuteJavaScript("document.getElementById('GetTokenButton').click();");
                }
                else
                {
                    LogManager.LogDebug("Delinea SSO: token found.", DebugLevel.Trace);

                    // Strips one pair of outer quotes and unescapes inner quotes. For example,
                    // "{\"Value\":{\"access_token\":\"t\"}}" becomes
                    // {"Value":{"access_token":"t"}}. The token is then read from access_token
                    // inside Value. Only the access token is kept, with an empty refresh token and
                    // -1 as its lifetime.
                    var sanitizedResult = result;

                    if (sanitizedResult.StartsWith('"') && sanitizedResult.EndsWith('"'))
                        sanitizedResult = sanitizedResult.Substring(1, sanitizedResult.Length - 2);

                    sanitizedResult = sanitizedResult.Replace("\\\"", "\"");

                    dynamic json = JsonConvert.DeserializeObject<dynamic>(sanitizedResult);
                    AccessTokenInfo = new SecretServerTokenInfo(json.Value.access_token, string.Empty, -1);
                    Respond(ResponseType.Ok);
                }

                return false;
            }

            // The injected observer clicks the next element whenever it appears. Once root-home
            // exists, it stops observing and posts 'reload', which makes OnMessageReceived reopen
            // the start address.
            if (currentUrl.AbsolutePath.Contains("auth/continue"))
            {
                var script =
                    "const observer = new MutationObserver((mutations, obs) => {\n    const next = document.getElementById('next');\n    const root_home = document.getElementById('root-home');\n    if (next) {\n        next.click();\n    }\n    \n    if (root_home) {\n        obs.disconnect();\n        window.webkit.messageHandlers.nativeListener.postMessage('reload')\n    }\n});\nobserver.observe(document.body, {\n    childList: true,\n    subtree: true,\n});\n\nconst next = document.getElementById('next');\nif (next) {\n    next.click();\n}";
                webView.ExecuteJavaScript(script);
                return false;
            }
            
            // Any other page on the login host requests the cookies for the start address. The
            // answer comes back through OnCookieReceived into CheckForToken.
            webView.GetCookies(uri.AbsoluteUri);
            return false;
        }

        /// <summary>
        /// Cookie names are matched by substring. An ihawu cookie wins over sessdata and sends the
        /// view to AlreadyLoggedIn.aspx, and the load of that page is handled in ChangedHandler.
        /// </summary>
        private void CheckForToken(Cookie[] cookies)
        {
            if (cookies == null || cookies.Length < 1)
                return;

            if (cookies.Any(x => x.Name.Contains("ihawu")))
            {
                LogManager.LogDebug("Delinea SSO: ihawu cookie found.", DebugLevel.Trace);
                webView.Open($"{uri}/AlreadyLoggedIn.aspx");
            }
            else if (cookies.Any(x => x.Name.Contains("sessdata")))
            {
                // While the current address still contains identity-federation, the same cookie
                // array is checked again after 500 ms. Each timer returns false, so it fires once
                // and schedules a new timer only if the address has still not changed.
                if (webView.GetUri().Contains("identity-federation", StringComparison.OrdinalIgnoreCase))
                {
                    //session was dropped, try login again
                    GLib.Timeout.Add(500, () =>
                                         {
                                             CheckForToken(cookies);
                                             return false; //stop timer
                                         });

                    return;
                }

                LogManager.LogDebug("Delinea SSO: sessdata cookie found.", DebugLevel.Trace);
                // The script POSTs to identity/security/browseridentity appended directly to the
                // start address text. It posts access token, refresh token and expiry joined by
                // colons, or an empty string when the request fails or is not ok.
                var script =
                    $"function postRequest() {{\n    return new Promise((resolve, reject) => {{\n       const requestDetails = {{ method: 'POST', redirect: 'follow' }};\n       console.log('Posting url: {uri}identity/security/browseridentity');\n       fetch('{uri}identity/security/browseridentity', requestDetails).then((response) => {{\n          if (!response.ok) return resolve(null);\n          const json = response.json();\n          resolve(json);\n       }}).catch((error) => {{\n          console.log(error);\n          resolve(null);\n      }})\n    }});\n}}\n\npostRequest().then((value) => {{\n  if (value == null)\n  {{\n    window.webkit.messageHandlers.nativeListener.postMessage('');\n    return;\n  }}\n  console.log('Post result received');\n  window.webkit.messageHandlers.nativeListener.postMessage(value.Result.access_token + ':' + value.Result.refresh_token + ':' + value.Result.expires_in);\n}});";

                webView.ExecuteJavaScript(script);
            }
        }

        /// <summary>
        /// Any JavaScript error reported by the web view is logged as an error and cancels the
        /// whole login.
        /// </summary>
        private void JsErrorHandler(string message)
        {
            LogManager.LogError(message);
            Respond(ResponseType.Cancel);
        }
    }
}
