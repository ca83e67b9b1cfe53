/*
 * Shows a sign-in web page inside a dialog whose standard buttons are hidden. SetUrl must be
 * called before the view loads, because LoadView reads the stored URL once, when it creates the
 * WKWebView. Every finished navigation is recorded as LastSuccessfulRequest, and a URL ending in
 * login-success closes the dialog with OK.
 */
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Foundation;
using WebKit;

namespace Client.Views.Login;

public sealed class DaldevelLoginViewController : BaseViewController, IWKNavigationDelegate
{
    private string url;
    private WKWebView webView;

    public NSUrlRequest LastSuccessfulRequest { get; set; }

    public LucidAuthenticatedUser TempUserStore { get; set; }

    public DaldevelLoginViewController(ObjCRuntime.NativeHandle handle) : base(handle) { }

    public DaldevelLoginViewController(NSCoder coder) : base(coder) { }

    public DaldevelLoginViewController(ConnectionEngine engine) : base(engine) { HideFooter = true; }

    [Export("webView:didFinishNavigation:")]
    public void DidFinishNavigation(WKWebView wkWebView, WKNavigation navigation)
    {
        var url = wkWebView.Url;
        // A missing URL becomes an empty string, so the suffix check is simply false.
        var urlX = url?.AbsoluteString ?? string.Empty;
        // Case-insensitive, so a URL ending in LOGIN-SUCCESS also closes the dialog.
        if (urlX.EndsWith("login-success", System.StringComparison.OrdinalIgnoreCase))
            DialogHost?.Close(System.Windows.Forms.DialogResult.OK);

        // Recorded on every finished navigation, including the success page itself.
        LastSuccessfulRequest = NSUrlRequest.FromUrl(url);
    }

    public override void LoadView()
    {
        PreferredContentSize = new CGSize(640, 700);
        LoadView(new CGRect(new CGPoint(), PreferredContentSize));
         
        // Cleared on each load.
        TempUserStore = null;
        
        if (DialogHost != null)
        {
            DialogHost.OKButton.Hidden = true;
            DialogHost.CancelButton.Hidden = true;
            DialogHost.OtherButton.Hidden = true;
        }
        
        var wkConfig = new WKWebViewConfiguration();
        // Scripts on the page cannot open new windows by themselves.
        wkConfig.Preferences.JavaScriptCanOpenWindowsAutomatically = false;
        webView = WebViewUtils.CreateWebView(View.Bounds, wkConfig);
        webView.NavigationDelegate = this;
        View.AddSubview(webView);

        // With no URL set, the web view stays blank.
        if (!string.IsNullOrWhiteSpace(url))
            webView.LoadRequest(NSUrlRequest.FromUrl(new NSUrl(url)));
    }

    public void SetUrl(string url) => this.url = url;
}
