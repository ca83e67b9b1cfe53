using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using WebKit;

namespace Daldevel.Utils
{
    /// <summary>
    /// Builds the app's web views; their requests name the app and its version.
    /// </summary>
    public static class WebViewUtils
    {
        public static string UserAgent => $"{Kernel.ApplicationService.ApplicationName}/{Kernel.ApplicationService.Version}";

        public static WKWebView CreateWebView(CGRect frame, WKWebViewConfiguration configuration) =>
            new WKWebView(frame, configuration) { CustomUserAgent = UserAgent };
    }
}
