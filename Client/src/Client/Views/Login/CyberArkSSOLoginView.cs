/*
 * Runs a CyberArk single sign-on page in an embedded web view and finishes the modal dialog with
 * Ok when it gets either a SAML response or a set of sign-in cookies. After every finished load, a
 * script reads the value of the first element named SAMLResponse, and a non-empty result ends the
 * dialog. On each navigation action whose host occurs in the starting URL, the view's cookies are
 * requested, and CheckForToken receives them through OnCookieReceived. When both a logged-in
 * cookie and an ID token cookie are present, the token becomes a bearer AccessToken and every
 * cookie is copied into Cookies under the parent domain of the starting URL.
 */
using Client.Controls;
using Client.Helpers;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Linq;
using System.Net;
using Daldevel.Utils;
using Gtk;
using static Client.Controls.WebView;

namespace Client.Views.Login
{
    public class CyberArkSSOLoginView : BaseModalDialog
    {
        /// <summary>
        /// Holds "Bearer " followed by the ID token cookie's value; it is set only by
        /// CheckForToken.
        /// </summary>
        public string AccessToken { get; set; }

        public string SAMLResponse { get; private set; }

        /// <summary>
        /// Collects cookies copied from the web view and scoped to the login URL's parent domain,
        /// so callers can reuse the session.
        /// </summary>
        public CookieCollection Cookies { get; } = new CookieCollection();

        private readonly WebView webView;
        private readonly string url;

#pragma warning disable 0649, 0169
        [Builder.Object] private readonly Box vbox;
#pragma warning restore 0649, 0169

        public CyberArkSSOLoginView(string url) : this(url, BuilderHelper.CreateBuilder())
        {

        }

        private CyberArkSSOLoginView(string url, Builder builder) : base(builder.GetRawOwnedObject(nameof(CyberArkSSOLoginView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.webView = new WebView(false)
            {
                Visible = true,
                Sensitive = true,
                Expand = true,
                HeightRequest = 680,
                WidthRequest = 640
            };
            this.webView.OnLoadChanged += this.ChangedHandler;
            this.webView.OnJsReadyHandler += JsReadyHandler;
            this.webView.OnCookieReceived += this.CheckForToken;
            // Policy decisions other than navigation actions are allowed without inspection.
            // Navigation actions trigger a cookie check for the current URI, and the handler
            // always returns true.
            this.webView.OnDecidePolicyHandler += (_, _, type) =>
            {
                if (type != WebKitPolicyDecisionType.WEBKIT_POLICY_DECISION_TYPE_NAVIGATION_ACTION)
                {
                    return true;
                }

                this.OnNavigation(this.webView.GetUri()); return true;
            };

            this.url = url;
            
            this.webView.AcceptCookies();
            this.vbox.PackStart(this.webView, true, true, 0);
            this.webView.Open(url);
            this.ShowAll();
        }

        /// <summary>
        /// The cookie request goes only to pages whose host appears in the starting URL, so pages
        /// on other hosts during the sign-in flow are skipped.
        /// </summary>
        private void OnNavigation(string currentUrl)
        {
            if (!this.url.Contains(this.GetIdnHost(currentUrl)))
            {
                return;
            }

            this.webView.GetCookies(currentUrl);
        }

        private void CheckForToken(WebView.Cookie[] cookies)
        {
            if (ArrayUtils.IsNullOrEmpty(cookies))
            {
                return;
            }

            // Both cookies must be present: a name containing "loggedIn-" and a name containing
            // "idToken-". If either is missing, the method returns and the dialog stays open.
            if (!cookies.Any(x => x.Name.Contains("loggedIn-")))
            {
                return;
            }

            var idTokenCookie = cookies.FirstOrDefault(c => c.Name.Contains("idToken-"));

            if (idTokenCookie is null)
            {
                return;
            }

            this.AccessToken = $"Bearer {idTokenCookie.Value}";

            var uri = new Uri(this.url);

            // The domain starts at the first dot of the host, for example "tenant.example.com"
            // gives ".example.com". A host without a dot, such as "localhost", is used as it is.
            var domain = uri.IdnHost.Contains('.') ? uri.IdnHost[uri.IdnHost.IndexOf('.')..] : uri.IdnHost;

            if (!string.IsNullOrEmpty(domain))
            {
                foreach (var cookie in cookies)
                {
                    var cookieItem = new System.Net.Cookie
                    {
                        Name = cookie.Name,
                        Value = cookie.Value,
                        Domain = domain
                    };

                    this.Cookies.Add(cookieItem);
                }
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        private string GetIdnHost(string url)
        {
            return url.Split("://", StringSplitOptions.None)[1].Split('/', StringSplitOptions.None)[0];
        }

        private bool ChangedHandler(IntPtr webview, WebView.WebKitLoadEvent loadEvent, IntPtr user_data)
        {
            if (loadEvent == WebView.WebKitLoadEvent.WEBKIT_LOAD_FINISHED)
            {
                // The script yields the field's value only when such a field exists, and
                // JsReadyHandler ignores empty results.
                var script = "if(document.getElementsByName('SAMLResponse').length > 0) { document.getElementsByName('SAMLResponse')[0].value; }";
                this.webView.ExecuteJavaScript(script);
            }

            return true;
        }

        private void JsReadyHandler()
        {
            var respond = this.webView.GetJavaScriptRespond();

            if (respond is { Length: > 0 })
            {
                this.SAMLResponse = respond;

                this.Respond(ResponseType.Ok);
                this.Hide();
            }
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }
    }
}
