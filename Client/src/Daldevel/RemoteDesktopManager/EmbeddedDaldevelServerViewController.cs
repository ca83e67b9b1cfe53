/*
 * Shows a page from the current RDMS data source's server in a WKWebView inside an embedded tab.
 * LoadView builds the web view. When the data source is an RDMS one, it also adds user scripts
 * that put the access, identity and refresh tokens into sessionStorage and set kiosk and theme
 * classes on pages from the server's host. It then sets the tab title, shows an empty page and
 * starts SetupWebView, which checks the login asynchronously before navigating. When a page asks
 * for a new window, UIDelegate opens it as a new embedded browser tab instead.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using AppKit;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Versioning;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Mac.Classes;
using Daldevel.RemoteDesktopManager.Mac.ViewControllers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Views;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using WebKit;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Client;
using Daldevel.RemoteDesktopManager.Core.Cache;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using System.Text.Json;
using Daldevel.RemoteDesktopManager.Services.Helpers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Mac.Extensions;
using Daldevel.RemoteDesktopManager.Core.Extensions;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedDaldevelServerViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// Either a full address beginning with "http" or a path that SetupWebView appends to the
        /// data source's server address.
        /// </summary>
        private readonly string url;
        public EmbeddedDaldevelServerViewController (ConnectionEngine engine, string url) : base (engine)
        {
            this.url = url;
        }

        /// <summary>
        /// Set only in SetupWebView, and only after the login check passes.
        /// </summary>
        private Uri serverUri;
        private WebKit.WKWebView webView;

        /// <summary>
        /// Answers WebKit's requests for a new window, such as window.open or target-blank links,
        /// by opening a new embedded browser tab and returning that tab's web view, so the new page
        /// loads there.
        /// </summary>
        class UIDelegate : BaseWKUIDelegate
        {
            public UIDelegate(ConnectionEngine engine) : base(engine)
            {
            }

            public override WebKit.WKWebView CreateWebView(WebKit.WKWebView webView, WKWebViewConfiguration configuration, WebKit.WKNavigationAction navigationAction, WKWindowFeatures windowFeatures)
            {
                var connection = ConnectionManager.CreateConnectionDynamicInstance(Engine, Business.ConnectionType.WebDaldevelServer, true);
                // The tab starts blank; WebKit loads the requested page into the returned web view
                // itself.
                connection.WebBrowserUrl = "about:blank";
             
                connection.OpenEmbedded = true;
                connection.Name = UIResources.lblNewTab;
                connection.Web.UseWebPageTitle = Daldevel.RemoteDesktopManager.DefaultBoolean.True;
                // WebKit requires the returned web view to be built with the configuration it
                // passes in, so that configuration is passed on to the new tab's browser.
                connection.Web.WKConfiguration = configuration;

                // These casts expect the browser to open as a container that holds a pager view;
                // any other shape throws InvalidCastException.
                var connectionResult = (EmbeddedConnectionResult )WebBrowserConnector.OpenEmbeddedBrowser(Engine, connection, OpenConnectionMode.NewTab);
                var window = (EmbeddedContainerViewController)connectionResult.EmbeddedContainer;

                var page = (EmbeddedWebBrowserPagerViewController)window.EmbeddedView;

                return page.WebBrowser.WKWebView;
            }
        }

        public override void LoadView()
        {
            // Only the starting size of 1200 by 800; the constraints below keep the web view
            // filling the view after any resize.
            PreferredContentSize = new CGSize(1200, 800);
            View = new BaseView(new CGRect(new CGPoint(0, 0), PreferredContentSize));

            var theme = ThemeManager.Theme == WindowsUITheme.Dark ? "dark-theme" : string.Empty;

            var preferences = new WKPreferences();
            // Lets page scripts open windows without a user click; such requests reach
            // UIDelegate.CreateWebView.
            preferences.JavaScriptCanOpenWindowsAutomatically = true;

            var userContentController = new WKUserContentController();

            if (EngineCurrencyManager.DataSourceEngine.DataSource is RDMSConnectionDataSource rdmsDataSource)
            {
                // Only the server's own pages get the tokens; the host is compared, so an http
                // address that the server sends on to https still matches.
                var serverHost = Uri.TryCreate(rdmsDataSource.Server, UriKind.Absolute, out var serverAddress) ? serverAddress.Authority : string.Empty;
                var hostCheck = $"if (location.host === \"{serverHost}\") ";
                var addAccessTokenScriptCode = $"{hostCheck}sessionStorage.setItem(\"{rdmsDataSource.Server.Split('/').Last()}--web-injected-access_token\", \"{rdmsDataSource.TokenStore.AccessToken}\")";
                var addIdentityTokenScriptCode = $"{hostCheck}sessionStorage.setItem(\"{rdmsDataSource.Server.Split('/').Last()}--web-injected-id_token\", \"{rdmsDataSource.TokenStore.IdentityToken}\")";
                var addRefreshTokenScriptCode = $"{hostCheck}sessionStorage.setItem(\"{rdmsDataSource.Server.Split('/').Last()}--web-injected-refresh_token\", \"{rdmsDataSource.TokenStore.RefreshToken}\")";

                // The last argument limits each script to the top frame, and AtDocumentEnd runs it
                // on every page in that frame once the document has been parsed.
                userContentController.AddUserScript(new WKUserScript(addAccessTokenScriptCode.ToNSString(), WKUserScriptInjectionTime.AtDocumentEnd, true));
                userContentController.AddUserScript(new WKUserScript(addIdentityTokenScriptCode.ToNSString(), WKUserScriptInjectionTime.AtDocumentEnd, true));
                userContentController.AddUserScript(new WKUserScript(addRefreshTokenScriptCode.ToNSString(), WKUserScriptInjectionTime.AtDocumentEnd, true));

                // Clears any dark-theme class the page set, so that the next script alone decides
                // it from the app theme.
                userContentController.AddUserScript(new WKUserScript("document.documentElement.classList.remove('dark-theme')".ToNSString(), WKUserScriptInjectionTime.AtDocumentEnd, true));
                // The dark-theme class is added only in the dark theme: an empty class makes add throw.
                userContentController.AddUserScript(new WKUserScript(("document.documentElement.classList.add('kiosk'" + (string.IsNullOrEmpty(theme) ? string.Empty : ", '" + theme + "'") + ")").ToNSString(), WKUserScriptInjectionTime.AtDocumentEnd, true));
            }

            var conf = new WKWebViewConfiguration();
            conf.Preferences = preferences;
            conf.UserContentController = userContentController;

            // The web view starts at the view's frame and the constraints added below then govern
            // its size.
            webView = WebViewUtils.CreateWebView(View.Frame, conf);
            webView.NavigationDelegate = new BaseWKNavigationDelegate();
            webView.UIDelegate = new UIDelegate(Engine);
            webView.TranslatesAutoresizingMaskIntoConstraints = false;
            webView.AllowsLinkPreview = true;

            View.AddSubview(webView);

            View.AddConstraints(new []{

                NSLayoutConstraint.Create(webView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(webView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(webView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(webView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0)});

            // No page has loaded yet, so the title is normally just the data source name at this
            // point.
            UpdateText();

            // The empty document stays on screen while SetupWebView waits for the login check, and
            // it remains if that check fails.
            webView.LoadHtmlString("<html></html>", null);

            // LoadView returns without waiting; navigation happens later, once the login is
            // confirmed.
            SetupWebView();
        }

        /// <summary>
        /// Navigates only when the data source is RDMS and its web client reports a logged-in
        /// session; in every other case the empty page stays.
        /// </summary>
        private async void SetupWebView()
        {
            if (!(EngineCurrencyManager.DataSourceEngine.DataSource is RDMSConnectionDataSource dataSource))
                return;

            var isLogged = await dataSource.Client.GetWebClient().IsLoggedAsync();

            if (!isLogged.Data)
            {
                return;
            }
            if (url.StartsWith("http", StringComparison.Ordinal))
            {
                serverUri = new Uri(url);
            }
            else
            {
                serverUri = new Uri(dataSource.Server + url);
            }

            webView.Navigate(serverUri.ToString());
        }

        /// <summary>
        /// Sets the container's tab title to the data source name and, when the page title has one,
        /// adds the second dash-separated part: a page title of "A-B-C" gives "Name - B".
        /// </summary>
        private void UpdateText()
        {
            var dataSource = EngineCurrencyManager.DataSourceEngine.DataSource as RDMSConnectionDataSource;
            var title = string.Empty;

            try
            {
                // A title without a dash throws here and is swallowed; a null title leaves title
                // null, which is treated like an empty title.
                title = webView.Title?.Split('-')[1];
            }
            catch
            {
            }
            finally
            {
                if (!string.IsNullOrEmpty(title))
                {
                    EmbeddedContainer.CustomTitle = dataSource?.Name + " - " + title;
                }
                else
                {
                    EmbeddedContainer.CustomTitle = dataSource?.Name;
                }
            }
        }
    }
}
