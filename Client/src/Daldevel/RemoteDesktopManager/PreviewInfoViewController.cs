/*
 * Shows a text preview in a web view under a header with a title and image. The constructor only
 * stores the preview, HTML flag and title. They are applied in AwakeFromNib, after the nib's
 * outlets are connected. There the header gets its title and image, the host dialog's Cancel
 * button is hidden if a host exists, and the preview is loaded into the web view only when the
 * HTML flag is set. IsHtml and Preview are exported with key-value change notifications so
 * bindings can observe them.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using WebKit;
using Client;

namespace Daldevel.RemoteDesktopManager;

[Register("PreviewInfoViewController")]
public class PreviewInfoViewController : BaseViewController
{
    private string preview;
    private readonly string title;
    private bool isHtml;

    public PreviewInfoViewController(NativeHandle handle) : base(handle)
    {
    }

    [Export ("initWithCoder:")]
    public PreviewInfoViewController (NSCoder coder) : base (coder)
    {
    }

    /// <summary>
    /// Loads the nib named after PreviewInfoView from the main bundle; nothing is pushed into
    /// controls here because the outlets do not exist yet.
    /// </summary>
    public PreviewInfoViewController(ConnectionEngine engine, string preview, bool isHtml, string title) : base(engine, nameof(PreviewInfoView), NSBundle.MainBundle)
    {
        IsHtml = isHtml;
        this.preview = preview;
        this.title = title;
    }

    /// <summary>
    /// Direct cast of the base view, so it throws if the nib's root view is some other type.
    /// </summary>
    public new PreviewInfoView View => (PreviewInfoView) base.View;

    [Export("isHtml")]
    private bool IsHtml
    {
        get => isHtml;
        set
        {
            WillChangeValue("isHtml");
            isHtml = value;
            DidChangeValue("isHtml");
        }
    }

    [Export("preview")]
    private string Preview
    {
        get => preview;
        set
        {
            WillChangeValue("preview");
            preview = value;
            DidChangeValue("preview");
        }
    }

    public override void AwakeFromNib()
    {
        base.AwakeFromNib();

        // A null or empty title falls back to the generic preview label.
        hvHeaderView.Title = string.IsNullOrEmpty(title) ? UIResources.lblPreview : title;
        hvHeaderView.Image = ImageResources.DashboardCopyLarge;

        if (DialogHost != null)
        {
            DialogHost.CancelButton.Hidden = true;
        }

        webView.CustomUserAgent = WebViewUtils.UserAgent;
        if (IsHtml)
        {
            webView.LoadHtmlString(preview, null);
        }
    }

    [Outlet]
    private HeaderView hvHeaderView { get; set; }

    [Outlet]
    private WKWebView webView { get; set; }

    /// <summary>
    /// Disposes each outlet and sets it to null; the null-conditional calls let this run again
    /// without touching a disposed object.
    /// </summary>
    private void ReleaseDesignerOutlets()
    {
        hvHeaderView?.Dispose();
        hvHeaderView = null;

        webView?.Dispose();
        webView = null;
    }
}
