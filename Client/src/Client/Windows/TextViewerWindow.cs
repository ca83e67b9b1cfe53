/*
 * A modal viewer that shows either plain text in a text view or a document in a web view,
 * switching between the stack pages "textview" and "webview". DocumentLink and DocumentWeb load
 * into the web view. The policy handler lets the navigation started by DocumentLink load in place
 * and sends any other link to xdg-open instead.
 */
using System;
using System.Diagnostics;
using Client.Controls;
using Client.Helpers;
using Client.Utils;
using Gtk;
using Builder = Gtk.Builder;

namespace Client.Windows;

public class TextViewerWindow : BaseModalDialog
{
	#pragma warning disable 649
	[UI] private readonly Stack stack;
	[UI] private readonly Gtk.TextView txtText;
	#pragma warning restore 649

	private readonly WebView webView;

	/// <summary>
	/// Set by the DocumentLink setter and cleared at the first response decision, so it covers a
	/// single navigation.
	/// </summary>
	private bool allowNextNavigation;

	public TextViewerWindow() : this(BuilderHelper.CreateBuilder())
	{
	}

	private TextViewerWindow(Builder builder) : base(builder.GetRawOwnedObject(nameof(TextViewerWindow)))
	{
		builder.Autoconnect(this);
		BuilderHelper.Translate(this);
		
		webView = new WebView(false)
		{
			Visible = true,
			Sensitive = true,
			Expand = true,
			CacheModel = WebView.WebKitCacheModel.WEBKIT_CACHE_MODEL_DOCUMENT_VIEWER,
		};
		webView.OnDecidePolicyHandler += OnDecidePolicyHandler;
		
		// The "textview" page is declared by the builder, and the web view joins the stack under
		// the name that the setters switch to.
		stack.AddNamed(webView, "webview");
	}

	public string DocumentLink
	{
		set
		{
			allowNextNavigation = true;
			webView.Open(value);
			stack.SetVisibleChildFull("webview", StackTransitionType.None);
		}
		get => webView.GetUri();
	}

	public string DocumentText
	{
		set
		{
			txtText.Buffer.Text = value;
			stack.SetVisibleChildFull("textview", StackTransitionType.None);
		}
		get => txtText.Buffer.Text;
	}

	public string DocumentWeb
	{
		set
		{
			webView.LoadHtml(value);
			stack.SetVisibleChildFull("webview", StackTransitionType.None);
		}
	}

	public bool Monospace
	{
		set => txtText.Monospace = value;
		get => txtText.Monospace;
	}
	
	private bool OnDecidePolicyHandler(IntPtr view, IntPtr decision, WebView.WebKitPolicyDecisionType type)
	{
		if (type == WebView.WebKitPolicyDecisionType.WEBKIT_POLICY_DECISION_TYPE_RESPONSE)
		{
			// Once a response arrives, the link navigation has started, so any later navigation is
			// treated as an outside link.
			allowNextNavigation = false;
			return false;
		}
		
		var link = WebView.GetDecisionUri(decision);

		// Empty and about:blank targets load in place without opening anything externally.
		if (string.IsNullOrEmpty(link) || link.Equals("about:blank", StringComparison.OrdinalIgnoreCase))
		{
			return false;
		}
		
		// The navigation started by the DocumentLink setter loads in place.
		if (allowNextNavigation)
		{
			return false;
		}
		
		var uri = new Uri(link);

		// Stops loading in the embedded view, hands the original link to xdg-open, and returns
		// true to mark the decision as handled.
		webView.StopLoading();
		Process.Start("xdg-open", new[] { uri.OriginalString });

		return true;
	}
}
