using Avalonia.Platform;
using Foundation;
using WebKit;

namespace Daldevel.AuthBroker.Views;

/// <summary>
/// The WebKit side of the window (macOS): BrokerNavigationDelegate goes in front of the package's
/// navigation delegate, so server pins and client certificates are answered by the broker.
/// </summary>
internal sealed partial class AuthBrokerWindow
{
    private BrokerNavigationDelegate? navigationDelegate;

    partial void AttachNativeWebView()
    {
        if (this.WebView.TryGetPlatformHandle() is not IAppleWKWebViewPlatformHandle handle)
        {
            return;
        }

        this.NativeWebKitView = ObjCRuntime.Runtime.GetNSObject<WKWebView>(handle.WKWebView);
        if (this.NativeWebKitView is null)
        {
            return;
        }

        // WebKit holds its navigation delegate weakly, so the window keeps the wrapper alive.
        var packageDelegate = this.NativeWebKitView.NavigationDelegate;
        this.navigationDelegate = new BrokerNavigationDelegate(
            packageDelegate as NSObject,
            packageDelegate,
            this.TrustedServerCertificates,
            this.ClientCertificates,
            this.StartHost ?? string.Empty);
        this.NativeWebKitView.NavigationDelegate = this.navigationDelegate;
    }
}
