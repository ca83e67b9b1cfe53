/*
 * Serves the browser UI callbacks of the embedded WebKit views. A request for a new window opens a
 * new embedded web connection and returns that connection's web view to WebKit. JavaScript alerts,
 * confirms, prompts and file inputs are answered through the app's own message and file dialogs.
 */
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Utils;

using Foundation;

using System;
using System.Linq;

using WebKit;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Controls;

public class BaseWKUIDelegate : WKUIDelegate
{
    private readonly ConnectionEngine engine;

    public BaseWKUIDelegate(ConnectionEngine engine)
    {
        this.engine = engine;
    }

    protected ConnectionEngine Engine => engine;

    public override WKWebView CreateWebView (WKWebView webView, WKWebViewConfiguration configuration, WKNavigationAction navigationAction, WKWindowFeatures windowFeatures)
    {
        // The new tab starts blank, opens embedded and takes its title from the page it loads.
        Connection connection = ConnectionManager.CreateConnectionDynamicInstance(this.engine, ConnectionType.Web, true);
        connection.WebBrowserUrl = "about:blank";
        connection.OpenEmbedded = true;
        connection.Name = UIResources.lblNewTab;
        connection.Web.UseWebPageTitle = DefaultBoolean.True;

        // When the opener is one of the app's page views, the new connection reuses that page's
        // connection ID.
        if (webView is EmbeddedWebKitBrowserPageViewController.WebViewEvent webViewEvent)
        {
            connection.ID = webViewEvent.Connection.ID;
        }

        // Set this value before opening the connection, so the connector can add it afterwards
        connection.Web.WKConfiguration = configuration;

        // The casts expect the embedded browser to open as a container holding a pager view, whose
        // web view was built from the configuration WebKit supplied.
        EmbeddedConnectionResult connectionResult = (EmbeddedConnectionResult)WebBrowserConnector.OpenEmbeddedBrowser(engine, connection, OpenConnectionMode.New);
        EmbeddedContainerViewController embeddedContainerViewController = (EmbeddedContainerViewController)connectionResult.EmbeddedContainer;
        EmbeddedWebBrowserPagerViewController embeddedView = (EmbeddedWebBrowserPagerViewController)embeddedContainerViewController.EmbeddedView;

        return embeddedView.WebBrowser.WKWebView;
    }

    public override void RunJavaScriptAlertPanel (WKWebView webView, string message, WKFrameInfo frame, Action completionHandler)
    {
        UIManager.ShowMessage(message);
        completionHandler?.Invoke();
    }

    public override void RunJavaScriptConfirmPanel (WKWebView webView, string message, WKFrameInfo frame, Action<bool> completionHandler)
    {
        completionHandler?.Invoke(UIManager.ShowOKCancelConfirmationMessage(message));
    }

    public override void RunJavaScriptTextInputPanel(WKWebView webView, string prompt, string defaultText, WKFrameInfo frame, Action<string> completionHandler)
    {
        // A null result from the dialog reaches the page as an empty string.
        completionHandler?.Invoke(UIManager.ShowTextFieldDialog(EngineCurrencyManager.CurrentUIEngine, prompt, defaultText, UIResources.lblValue + ":") ?? string.Empty);
    }

    public override void RunOpenPanel (WKWebView webView, WKOpenPanelParameters parameters, WKFrameInfo frame, Action<NSUrl[]> completionHandler)
    {
        var urls = Array.Empty<NSUrl>();

        // Selected paths become file URLs in the captured array; if the callback has not assigned
        // it by the time the handler runs, the page receives an empty array.
        DialogHelper.ShowOpenPanel([], parameters.AllowsMultipleSelection, false, parameters.AllowsDirectories, true, string.Empty, (paths) =>
        {
            urls = paths.Select(path => NSUrl.FromFilename(path)).ToArray();
        });
        
        completionHandler(urls); // Since ShowOpenPanel completion is called when window is closed 
    }
}
