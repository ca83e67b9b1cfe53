/*
 * Shows a single sign-on page in an embedded web view, sized 1200 by 800, and captures the login
 * result from it. After each finished navigation, cloud mode copies cookies whose names contain
 * "loggedIn-" into Cookies and takes an "idToken-" cookie value as AccessToken, without closing
 * the dialog. Otherwise a script reads the first element named SAMLResponse; the first non-empty
 * string found is stored and the dialog closes with OK. Pop-up windows are sent to the system
 * browser rather than opened in the view, and the OK button serves as Cancel.
 */
using AppKit;
using CoreAnimation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using System;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using WebKit;

namespace Client
{
    public class CyberArkSSOLoginViewController : BaseViewController, IWKNavigationDelegate, IWKUIDelegate
    {
        /// <summary>
        /// Picks the cookie path (true) or the SAML form path (false) in DidFinishNavigation.
        /// </summary>
        private readonly bool isCloud;
        private readonly string url;
        private WKWebView webView;

        /// <summary>
        /// Navigation can finish many times; this keeps the dialog from being closed with OK more
        /// than once.
        /// </summary>
        private bool isAlreadyClose = false;

        public CookieCollection Cookies { get; } = new CookieCollection();

        public CyberArkSSOLoginViewController(NativeHandle handle) : base(handle)
        {
        }

        public CyberArkSSOLoginViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The empty nib name means the view is built in code by LoadView.
        /// </summary>
        public CyberArkSSOLoginViewController(ConnectionEngine engine, string url, bool isCloud) : base(engine, string.Empty, NSBundle.MainBundle)
        {
            this.url = url;
            this.isCloud = isCloud;
        }

        public string AccessToken { get; private set; }

        public string SAMLResponse { get; private set; }

        /// <summary>
        /// Returning null tells WebKit not to create a new web view, so the pop-up opens only in
        /// the external browser.
        /// </summary>
        [Export("webView:createWebViewWithConfiguration:forNavigationAction:windowFeatures:")]
        public WKWebView CreateWebView(WKWebView webView, WKWebViewConfiguration configuration, WKNavigationAction navigationAction, WKWindowFeatures windowFeatures)
        {
            var popUpURL = navigationAction.Request.Url.AbsoluteString;
            if (popUpURL != null)
            {
                WebBrowserManager.OpenBrowser(popUpURL);
            }
            
            return null;
        }

        [Export("webView:didFinishNavigation:")]
        public void DidFinishNavigation(WKWebView webView, WKNavigation navigation)
        {
            if (this.isCloud)
            {
                FinishNavigation();
                return;
            }

            // The script evaluates to the first SAMLResponse element's value, or to nothing when
            // the page has none, which gives a null result.
            webView.EvaluateJavaScript("if(document.getElementsByName('SAMLResponse').length > 0) { document.getElementsByName('SAMLResponse')[0].value; }", this.JavaScriptEvaluationCompleted);
        }

        public override void LoadView()
        {
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.lblCancel;
                DialogHost.CancelButton.Hidden = true;
            }

            // Set before LoadView so the root view's frame and the web view's frame match this
            // size.
            PreferredContentSize = new CGSize(1200, 800);

            LoadView(new CGRect(new CGPoint(0, 0), this.PreferredContentSize));

            WKWebViewConfiguration configuration = new WKWebViewConfiguration();

            webView = WebViewUtils.CreateWebView(this.View.Frame, configuration);
            webView.NavigationDelegate = this;
            webView.UIDelegate = this;
            webView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            this.View.AddSubview(webView);

            webView.LoadRequest(NSUrlRequest.FromUrl(new NSUrl(this.url)));
        }

        /// <summary>
        /// The OK button acts as Cancel: it closes the host with Cancel and always returns false.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            DialogHost?.Close(DialogResult.Cancel);

            return false;
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            // Detaches the navigation delegate so the web view stops calling back into this
            // controller after release.
            webView.NavigationDelegate = null;

            return true;
        }

        /// <summary>
        /// Runs in cloud mode after every finished navigation, so cookies are added once per
        /// navigation that carries them.
        /// </summary>
        private async void FinishNavigation()
        {
            var httpCookies = await this.webView.WeakDataStore.HttpCookieStore.GetAllCookiesAsync();

            foreach (var cookie in httpCookies.Where((x) => x.Name.Contains("loggedIn-")).ToArray())
            {
                this.Cookies.Add(new Cookie
                {
                    Secure = false,
                    HttpOnly = false,
                    Domain = cookie.Domain,
                    Value = cookie.Value,
                    Path = cookie.Path,
                    Name = cookie.Name,
                    Expired = cookie.IsExpired(null),
                    Expires = cookie.ExpiresDate is not null ? DateTime.Parse(cookie.ExpiresDate.ToString()) : new DateTime()
                });
            }

            // If several cookies match, the last one enumerated becomes AccessToken.
            foreach (var cookie in httpCookies.Where((x) => x.Name.Contains("idToken-")).ToArray())
            {
                this.AccessToken = cookie.Value;
            }
        }

        private void JavaScriptEvaluationCompleted(NSObject result, NSError error)
        {
            // Only a non-empty string counts; null, non-string or empty results leave the dialog
            // open.
            if (result != null && result is NSString && ((NSString)result).Length > 0)
            {
                if (!this.isAlreadyClose)
                {
                    SAMLResponse = result.ToString();
                    ThreadManager.Invoke(() =>
                    {
                        DialogHost?.Close(DialogResult.OK);
                    });

                    this.isAlreadyClose = true;
                }
            }
        }
    }
}
