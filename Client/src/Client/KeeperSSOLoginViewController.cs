/*
 * Shows a web sign-in page inside a dialog and returns the token that the page exposes. LoadView
 * builds a web view that fills the dialog, makes this controller its navigation delegate and loads
 * the stored URL. After each finished navigation the page is asked for a token. A non-empty result
 * is stored in Token before the dialog closes with OK. The dialog's OK button is relabelled to act
 * as Cancel, and Release detaches the delegate.
 */
using System;
using System.Windows.Forms;

using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Businesses;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Models;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using WebKit;

namespace Client
{
    public class KeeperSSOLoginViewController : BaseViewController, IWKNavigationDelegate
    {
        private readonly string mUrl;
        private WKWebView mWebView;

        public KeeperSSOLoginViewController(nint handle) : base(handle)
        {

        }

        public KeeperSSOLoginViewController(NSCoder coder) : base(coder)
        {

        }

        /// <summary>
        /// This is the only constructor that sets the URL which LoadView loads.
        /// </summary>
        public KeeperSSOLoginViewController(string url) : base(string.Empty, NSBundle.MainBundle)
        {
            mUrl = url;
        }

        public string Token { get; private set; }

        [Export("webView:didFinishNavigation:")]
        public void DidFinishNavigation(WKWebView webView, WKNavigation navigation)
        {
            // Every finished navigation, redirects included, reads the token the page sets in
            // window.token (an object token comes back as JSON text); the first non-empty string
            // result is taken as the token, so pages that set none leave the dialog open.
            webView.EvaluateJavaScript("if(window.token) { (typeof(window.token) === 'string' ? window.token : JSON.stringify(window.token)); }", (NSObject result, NSError error) => {
                
                if (result != null)
                {
                    if (result is NSString formResult)
                    {
                        if (formResult.Length > 0)
                        {
                            Token = formResult.ToString();
                            ThreadManager.Invoke(() => {

                                DialogHost?.Close(DialogResult.OK);
                                
                            }, false, false);
                        }
                    }
                }
            });
        }

        public override void LoadView()
        {
            if (DialogHost != null)
            {
                // The one visible button works as Cancel: it shows the cancel text and
                // OnBeforeOKClick closes with Cancel, while the real Cancel button is hidden.
                DialogHost.OKButton.Title = UIResources.butCancel;
                DialogHost.CancelButton.Hidden = true;
            }

            // The view starts at 640 by 680, and the web view's autoresizing mask keeps it filling
            // the view when that size changes.
            PreferredContentSize = new CGSize(640, 680);
            View = new BaseView(new CGRect(new CGPoint(0,0), PreferredContentSize));

            var configuration = new WKWebViewConfiguration();

            mWebView = new WKWebView(View.Frame, configuration);
            mWebView.NavigationDelegate = this;
            mWebView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            View.AddSubview(mWebView);
            var navigation = mWebView.LoadRequest(NSUrlRequest.FromUrl(new NSUrl(mUrl)));
        }

        public override bool OnBeforeOKClick()
        {
            // When the base check passes, the dialog closes with Cancel, so only
            // DidFinishNavigation can end it with OK; the method returns false either way.
            if (!base.OnBeforeOKClick())
            {
                return false;
            }
            
            DialogHost?.Close(DialogResult.Cancel);

            return false;
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            // With the delegate cleared, finished navigations no longer reach this controller
            // after release.
            mWebView.NavigationDelegate = null;

            return true;
        }
    }
}
