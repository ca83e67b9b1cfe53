/*
 * Decides how an embedded WebKit view handles responses and requests for a new window. Content
 * types the view cannot display are refused and handed to the shared download manager. Links that
 * ask for a new window open either as a new embedded web-browser tab or in the external browser,
 * chosen by the flag given at construction.
 */
using WebKit;
using Foundation;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Controls
{
    public class BaseWebPolicyDelegate : WebPolicyDelegate
    {
        /// <summary>
        /// Set once at construction. DecidePolicyForNewWindow uses it to choose between a new
        /// embedded tab and the external browser.
        /// </summary>
        private readonly bool openLinkInNewTab;

        public BaseWebPolicyDelegate(bool openLinkInNewTab)
        {
            this.openLinkInNewTab = openLinkInNewTab;
        }

        public override void DecidePolicyForMimeType(WebKit.WebView webView, string mimeType, NSUrlRequest request, WebFrame frame, NSObject decisionToken)
        {
            if (WebKit.WebView.CanShowMimeType(mimeType))
            {
                WebKit.WebView.DecideUse(decisionToken);
            }
            else
            {
                // Ignoring the token stops the view from loading the response, and the request
                // goes to the download manager instead.
                WebKit.WebView.DecideIgnore(decisionToken);
                DownloadManager.SharedManager.StartDownload(request, true);
            }
        }

        public override void DecidePolicyForNewWindow(WebKit.WebView webView, NSDictionary actionInformation, NSUrlRequest request, string newFrameName, NSObject decisionToken)
        {
            // Fallback tab name. It is replaced only when the action info holds an element
            // dictionary whose title entry is an NSString.
            var hint = "RDM";

            if (actionInformation.TryGetValue(new NSString("WebActionElementKey"), out var a))
            {
                if (a is NSDictionary nsDictionary)
                {
                    if (nsDictionary.TryGetValue(new NSString("WebElementTitle"), out var v))
                    {
                        if (v is NSString s)
                        {
                            hint = s;
                        }
                    }
                }
            }

            if (this.openLinkInNewTab)
            {
                // Builds a web-browser connection for the link's URL, opened embedded, named after
                // the hint and set to take its title from the page.
                var entry = ConnectionService.CreateConnectionDynamicInstance(ConnectionType.WebBrowser, true);
                entry.WebBrowserUrl = request.Url.AbsoluteString;
                entry.OpenEmbedded = true;
                entry.Name = hint;
                entry.Web.UseWebPageTitle = DefaultBoolean.True;
                ConnectionService.OpenConnection(entry, OpenConnectionMode.NewWebBrowserTab);
            }
            else
            {
                WebBrowserService.OpenBrowser(request.Url.AbsoluteString);
            }
        }
    }
}
