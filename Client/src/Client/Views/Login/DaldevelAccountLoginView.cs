/*
 * A modal dialog that hosts a web view on the account login page and closes itself once the
 * browser reaches a success page. The constructor loads the dialog from the builder, packs the web
 * view into the builder's vbox and opens the URL. Load events then decide the outcome: a success
 * path responds Ok, the cancel handler responds Cancel, and the dialog is hidden in both cases.
 */
using Gtk;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Properties;
using System;

namespace Client.Views.Login;

public class DaldevelAccountLoginView : BaseModalDialog
{
#pragma warning disable 649, 169

    [Builder.Object]
    private readonly Box vbox;

#pragma warning restore 649, 169

    private readonly WebView webView;

    public DaldevelAccountLoginView(string url) : this(url, BuilderHelper.CreateBuilder())
    {
    }

    private DaldevelAccountLoginView(string url, Builder builder) : base(builder.GetRawOwnedObject("DaldevelAccountLoginView"))
    {
        // Autoconnect fills the vbox field, so it must run before vbox is used below.
        builder.Autoconnect(this);

        BuilderHelper.Translate(this);

        Title = UIResources.lblDaldevelAccount;

        // WebView - Hosts the account login page
        this.webView = new WebView(false, false)
        {
            Visible = true,
            Sensitive = true,
            Expand = true,
            HeightRequest = 700,
            WidthRequest = 860
        };

        this.webView.OnLoadChanged += this.OnWebViewLoadChanged;
        this.webView.AcceptCookies();
        this.vbox.PackStart(this.webView, true, true, 0);

        this.webView.Open(url);

        ShowAll();
    }

    private bool OnWebViewLoadChanged(IntPtr webview, WebView.WebKitLoadEvent loadEvent, IntPtr userData)
    {
        // Only committed and finished loads are checked, so the URL is examined once navigation is
        // under way and again when it ends.
        if (loadEvent is not (WebView.WebKitLoadEvent.Committed or WebView.WebKitLoadEvent.Finished))
        {
            return true;
        }

        var uri = this.webView.GetUri();
        if (string.IsNullOrEmpty(uri) || !Uri.TryCreate(uri, UriKind.Absolute, out var parsedUri))
        {
            return true;
        }

        // AbsolutePath leaves out the query, so a URL whose path is /account/login-success still
        // matches when a query string follows; both checks ignore case.
        var path = parsedUri.AbsolutePath;
        if (path.EndsWith("login-success", StringComparison.OrdinalIgnoreCase)
            || path.EndsWith("/op/success", StringComparison.OrdinalIgnoreCase))
        {
            Respond(ResponseType.Ok);
            Hide();
        }

        return true;
    }

    private void OnCancel(object sender, EventArgs args)
    {
        Respond(ResponseType.Cancel);
        Hide();
    }
}
