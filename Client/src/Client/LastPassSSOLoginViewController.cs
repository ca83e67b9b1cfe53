/*
 * Hosts a single sign-on page in an embedded web view inside a dialog and closes the dialog with
 * OK once a finished navigation lands on a URL starting with the expected redirect, keeping that
 * URL in RedirectResult. DecidePolicy watches posts to Microsoft's "kmsi" (stay signed in) page
 * and records the user's choice in keepSignIn. When that choice is no, DidFinishNavigation removes
 * microsoftonline.com cookies from the shared default data store. The dialog's single visible
 * button is relabelled Cancel and always closes with Cancel, and Release detaches the navigation
 * delegate.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using WebKit;

namespace Client
{
    public class LastPassSSOLoginViewController : BaseViewController, IWKNavigationDelegate
    {
        /// <summary>
        /// Compared as a case-insensitive prefix of each finished page URL; a null or empty value
        /// turns redirect detection off.
        /// </summary>
        private readonly string expectedRedirectUrl;
        private readonly string ssoUrl;
        private WKWebView webView;
        /// <summary>
        /// Starts true, so cookies are kept unless a kmsi post says otherwise.
        /// </summary>
        private bool keepSignIn = true;

        public LastPassSSOLoginViewController(ConnectionEngine engine, string ssoUrl, string expectedRedirectUrl) : base(engine)
        {
            this.ssoUrl = ssoUrl;
            this.expectedRedirectUrl = expectedRedirectUrl;
        }

        public string RedirectResult { get; private set; }

        public bool KeepSignIn => this.keepSignIn;

        [Export("webView:didFinishNavigation:")]
        public void DidFinishNavigation(WKWebView webView, WKNavigation navigation)
        {
            string url = webView.Url?.AbsoluteString;
            if (!string.IsNullOrEmpty(this.expectedRedirectUrl) && url != null && url.StartsWith(this.expectedRedirectUrl, StringComparison.OrdinalIgnoreCase))
            {
                this.RedirectResult = url;
                this.DialogHost?.Close(System.Windows.Forms.DialogResult.OK);
            }

            // Checked after every finished navigation, not only the redirect, so cookies are
            // removed on each later page once the user has declined.
            if (!this.keepSignIn)
            {
                ClearMicrosoftCookiesAsync(webView);
            }
        }

        public void DecidePolicy(WKWebView webView, WKNavigationAction navigationAction, Action<WKNavigationActionPolicy> decisionHandler)
        {
            // Navigation is never blocked; this method only observes, and the finally block makes
            // sure the handler is called even if reading the body throws.
            var policy = WKNavigationActionPolicy.Allow;
            try
            {
                var urlString = navigationAction?.Request?.Url?.AbsoluteString ?? "";

                if (urlString.StartsWith("https://login.microsoftonline.com/kmsi", StringComparison.OrdinalIgnoreCase))
                {
                    NSData body = navigationAction?.Request?.Body;
                    if (body != null)
                    {
                        var postData = (string)NSString.FromData(body, NSStringEncoding.UTF8);
                        // Example: a body containing "LoginOptions=3" gives false,
                        // "LoginOptions=1" gives true, and an empty body string also gives false.
                        this.keepSignIn = !string.IsNullOrEmpty(postData) && !postData.Contains("LoginOptions=3", StringComparison.Ordinal);
                    }
                }
            }
            finally
            {
                decisionHandler(policy);
            }
        }

        public override void LoadView()
        {
            PreferredContentSize = new CGSize(600, 500);
            LoadView(new CGRect(new CGPoint(0, 0), PreferredContentSize));

            if (DialogHost != null)
            {
                // The OK button is the only one shown and acts as Cancel through OnBeforeOKClick.
                DialogHost.OKButton.Title = UIResources.lblCancel;
                DialogHost.CancelButton.Hidden = true;
            }

            var configuration = new WKWebViewConfiguration();
            // The default persistent store means sign-in cookies survive between dialogs, and
            // cookie deletion acts on this same store.
            configuration.WebsiteDataStore = WKWebsiteDataStore.DefaultDataStore;
            webView = Daldevel.Utils.WebViewUtils.CreateWebView(View.Bounds, configuration);
            webView.NavigationDelegate = this;
            webView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            View.AddSubview(webView);
            webView.LoadRequest(new NSUrlRequest(new NSUrl(this.ssoUrl)));
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            this.DialogHost?.Close(System.Windows.Forms.DialogResult.Cancel);

            // Returning false stops the base OK handling after the dialog has already been closed
            // with Cancel.
            return false;
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            // Detaching stops the web view from calling back into a released controller.
            webView.NavigationDelegate = null;

            return true;
        }

        private static async System.Threading.Tasks.Task ClearMicrosoftCookiesAsync(WKWebView webView)
        {
            var store = webView.Configuration.WebsiteDataStore.HttpCookieStore;
            var cookies = await GetAllCookiesAsync(webView);

            foreach (var c in cookies)
            {
                // Delete only Microsoft login cookies (microsoftonline.com)
                var d = (c.Domain ?? "").ToLowerInvariant();
                // A substring test, so subdomains such as login.microsoftonline.com also match.
                if (!d.Contains("microsoftonline.com")) continue;

                store.DeleteCookie(c, null);
            }
        }

        private static System.Threading.Tasks.Task<NSHttpCookie[]> GetAllCookiesAsync(WKWebView webView)
        {
            var tcs = new System.Threading.Tasks.TaskCompletionSource<NSHttpCookie[]>();
            // Turns the callback-based cookie query into a Task that completes when the callback
            // delivers the cookie array.
            webView.Configuration.WebsiteDataStore.HttpCookieStore.GetAllCookies(cookies => tcs.SetResult(cookies));
            return tcs.Task;
        }
    }
}
