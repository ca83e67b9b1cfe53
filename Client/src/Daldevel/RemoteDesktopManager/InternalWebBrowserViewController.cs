/*
 * Shows a web page inside the app. The constructor stores the engine, URL and title. LoadView
 * later builds a resizable root view, adds a web view pinned to all four edges with Auto Layout,
 * and starts loading the stored URL, so nothing loads until the view is requested.
 */
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using CoreGraphics;
using WebKit;
using ConnectionEngine = Daldevel.RemoteDesktopManager.Managers.ConnectionEngine;

namespace Daldevel.RemoteDesktopManager
{
    internal class InternalWebBrowserViewController : BaseViewController
    {
        private readonly string url;

        public InternalWebBrowserViewController(ConnectionEngine engine, string url, string title)
        {
            LoadEngine(engine);

            this.url = url;
            Text = title;
        }

        public override void LoadView()
        {
            var view = new BaseView(Engine);

            view.AutoresizingMask = AppKit.NSViewResizingMask.WidthSizable | AppKit.NSViewResizingMask.HeightSizable;
            View = view;

            // Initialize WebView
            var webView = WebViewUtils.CreateWebView(CGRect.Empty, new WKWebViewConfiguration());
            // Autoresizing-mask translation is turned off so that only the four edge constraints
            // below size the web view. With it on, the CGRect.Empty frame would add conflicting
            // zero-size constraints.
            webView.TranslatesAutoresizingMaskIntoConstraints = false;
            View.AddSubview(webView);

            View.AddConstraints(new[]
            {
                AppKit.NSLayoutConstraint.Create(webView, AppKit.NSLayoutAttribute.Top, AppKit.NSLayoutRelation.Equal, View, AppKit.NSLayoutAttribute.Top, 1f, 0f),
                AppKit.NSLayoutConstraint.Create(webView, AppKit.NSLayoutAttribute.Right, AppKit.NSLayoutRelation.Equal, View, AppKit.NSLayoutAttribute.Right, 1f, 0f),
                AppKit.NSLayoutConstraint.Create(webView, AppKit.NSLayoutAttribute.Bottom, AppKit.NSLayoutRelation.Equal, View, AppKit.NSLayoutAttribute.Bottom, 1f, 0f),
                AppKit.NSLayoutConstraint.Create(webView, AppKit.NSLayoutAttribute.Left, AppKit.NSLayoutRelation.Equal, View, AppKit.NSLayoutAttribute.Left, 1f, 0f),
            });
            
            // Navigation starts only once the web view is in the hierarchy and constrained.
            webView.Navigate(url);
        }
    }
}
