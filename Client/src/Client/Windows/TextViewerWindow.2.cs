/*
 * Window that shows either plain text in a text view or web content in an embedded WebKit view,
 * switching between the stack's "textview" and "webview" pages. Setting DocumentLink marks a load
 * in progress, so navigation requests go to WebKit until the first response arrives. After that,
 * and for HTML set through DocumentWeb, navigation to any real URI is stopped and the URI is
 * handed to xdg-open. Each setter switches the visible page at once, with no transition.
 */
using System;
using System.Diagnostics;
using Client.Controls;
using Client.Helpers;
using UI = Gtk.Builder.ObjectAttribute;
using static Client.Controls.WebView;

namespace Client.Windows;

public class TextViewerWindow : BaseWindow
{
    [UI] private readonly Gtk.Stack stack = null!;
    [UI] private readonly Gtk.TextView txtText = null!;

    private readonly WebView webView;

    private bool documentLinkLoading;
    
    public TextViewerWindow() : this(BuilderHelper.CreateBuilder())
    {
    }
    
    private TextViewerWindow(Gtk.Builder builder) : base(builder.GetRawOwnedObject(nameof(TextViewerWindow)))
    {
        builder.Autoconnect(this);

        BuilderHelper.Translate(this);

        // The web view is created in code and added under the name the setters use to switch to
        // it.
        this.webView = new(false) {Visible = true, Sensitive = true, Expand = true};
        this.webView.OnDecidePolicyHandler += this.OnDecidePolicyHandler;
        this.stack.AddNamed(this.webView, "webview");
    }

    public string DocumentLink
    {
        // Reads the web view's current URI, which after further navigation may differ from the
        // value last set.
        get => this.webView.GetUri();
        set
        {
            // The flag must be set before Open, so the navigation it triggers is allowed through
            // by the policy handler.
            this.documentLinkLoading = true;
            this.webView.Open(value);
            this.stack.SetVisibleChildFull("webview", Gtk.StackTransitionType.None);
        }
    }

    public string DocumentText
    {
        get => this.txtText.Buffer.Text;
        set
        {
            this.txtText.Buffer.Text = value;
            this.stack.SetVisibleChildFull("textview", Gtk.StackTransitionType.None);
        }
    }

    public string DocumentWeb
    {
        set
        {
            // Does not set documentLinkLoading, so any navigation out of this HTML, other than to
            // blank or empty URIs, goes to the external opener.
            this.webView.LoadHtml(value);
            this.stack.SetVisibleChildFull("webview", Gtk.StackTransitionType.None);
        }
    }

    /// <summary>
    /// Returning true means this handler took the decision. Responses, blank pages, empty URIs and
    /// the load of DocumentLink go to WebKit; every other navigation, link clicks included, opens externally.
    /// </summary>
    private bool OnDecidePolicyHandler(nint view, nint decision, WebKitPolicyDecisionType type)
    {
        // Allow server responses to draw the page
        if (type == WebKitPolicyDecisionType.WEBKIT_POLICY_DECISION_TYPE_RESPONSE)
        {
            // The first response clears the flag. For example, after DocumentLink is set, its
            // request passes because the flag is true, its response clears it, and a later link
            // click then reaches xdg-open.
            this.documentLinkLoading = false;
            return false;
        }

        if (this.documentLinkLoading)
        {
            return false;
        }

        var uri = GetDecisionUri(decision);
        // The comparison is lowercase, so any casing of about:blank stays inside WebKit.
        if (string.IsNullOrEmpty(uri) || uri.ToLower().Equals("about:blank"))
        {
            return false;
        }
        
        var newUri = new Uri(uri);
        // Loading is stopped in the view before the URI is passed to xdg-open, and returning true
        // tells WebKit the decision was taken here.
        this.webView.StopLoading();
        var startInfo = new ProcessStartInfo("xdg-open");
        startInfo.ArgumentList.Add((newUri).OriginalString);
        Process.Start(startInfo);
        return true;
    }
}
