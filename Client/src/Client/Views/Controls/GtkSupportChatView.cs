/*
 * Hosts a WebKit view for a support chat page inside a GTK box and links it to a view model in
 * both directions. The web view is built the first time the box is mapped, then opened once on the
 * view model's URI. A script injected at document start gives the page a chrome.webview-style
 * postMessage, whose messages reach the view model through a named handler; the view model runs
 * script back through InvokeScriptAsync. Theme changes and finished page loads both trigger a
 * theme sync, and destruction detaches the handlers and the script bridge.
 */
using System;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Gdk;
using Gtk;

namespace Client.Views.Controls;

internal sealed class GtkSupportChatView : Gtk.Box, IGtkNativeControlFocusSource
{
	/// <summary>
	/// Non-string messages are JSON-stringified, so the native handler always receives text.
	/// </summary>
	private const string MessageBridgeScript = "(() => {\n" +
		"    const bridge = new EventTarget();\n" +
		"    bridge.postMessage = message => {\n" +
		"        const body = typeof message === 'string' ? message : JSON.stringify(message);\n" +
		"        window.webkit.messageHandlers.rdmSupportChat.postMessage(body);\n" +
		"    };\n" +
		"    window.chrome = window.chrome || {};\n" +
		"    window.chrome.webview = bridge;\n" +
		"})();";

	/// <summary>
	/// Must match the handler name used inside MessageBridgeScript, or page messages are dropped.
	/// </summary>
	private const string MessageHandlerName = "rdmSupportChat";
	private readonly SupportChatViewModel viewModel;
	private bool destroyed;
	private bool started;
	private WebView? webView;

	public GtkSupportChatView(SupportChatViewModel viewModel)
		: base(Orientation.Vertical, 0)
	{
		this.viewModel = viewModel;
		this.Mapped += this.GtkSupportChatView_OnMapped;
		this.ShowAll();

		if (Avalonia.Application.Current is { } application)
		{
			application.ActualThemeVariantChanged += this.Application_OnActualThemeVariantChanged;
		}
	}

	public event EventHandler? FocusRequested;

	public Widget FocusTarget => this.webView as Widget ?? this;

	protected override void OnDestroyed()
	{
		// The flag makes the cleanup run only once if OnDestroyed is called again.
		if (!this.destroyed)
		{
			this.destroyed = true;
			this.viewModel.AttachScriptBridge(null);
			if (Avalonia.Application.Current is { } application)
			{
				application.ActualThemeVariantChanged -= this.Application_OnActualThemeVariantChanged;
			}
			this.Mapped -= this.GtkSupportChatView_OnMapped;
			if (this.webView is not null)
			{
				this.webView.ButtonPressEvent -= this.WebView_OnButtonPress;
				this.webView.OnDecidePolicyForNewWindowActionHandler -= this.WebView_OnDecidePolicyForNewWindow;
				this.webView.OnLoadChanged -= this.WebView_OnLoadChanged;
				this.webView.UnregisterScriptMessageHandler(MessageHandlerName);
			}
		}

		base.OnDestroyed();
	}

	private void Application_OnActualThemeVariantChanged(object? sender, EventArgs e)
	{
		if (this.viewModel.IsPageLoaded)
		{
			this.viewModel.SyncThemeAsync();
		}
	}

	private void EnsureWebView()
	{
		// Checking destroyed stops a late Mapped event from building a view after cleanup.
		if (this.webView is not null || this.destroyed)
		{
			return;
		}

		this.webView = new WebView(false, false)
		{
			Expand = true,
			Hexpand = true,
			Vexpand = true,
			Visible = true
		};
		// Without this mask the widget gets no button presses, so clicks would not raise
		// FocusRequested.
		this.webView.Events |= EventMask.ButtonPressMask;
		this.webView.ButtonPressEvent += this.WebView_OnButtonPress;
		this.webView.OnDecidePolicyForNewWindowActionHandler += this.WebView_OnDecidePolicyForNewWindow;
		this.webView.OnLoadChanged += this.WebView_OnLoadChanged;
		this.webView.RegisterScriptMessageHandler(MessageHandlerName, this.WebView_OnScriptMessageReceived);
		this.webView.AddScript(
			MessageBridgeScript,
			WebView.WebKitUserContentInjectedFrames.WEBKIT_USER_CONTENT_INJECT_TOP_FRAME,
			WebView.WebKitUserScriptInjectionTime.WEBKIT_USER_SCRIPT_INJECT_AT_DOCUMENT_START,
			null,
			null);
		this.webView.AcceptCookies();
		this.Add(this.webView);
		this.webView.ShowAll();
		// The bridge is attached only after the view exists, so the view model cannot script an
		// absent view.
		this.viewModel.AttachScriptBridge(this.InvokeScriptAsync);
	}

	private void GtkSupportChatView_OnMapped(object? sender, EventArgs e)
	{
		this.EnsureWebView();
		// started prevents a reload when the box is remapped; if WebViewUri is null nothing opens,
		// and a later map tries again.
		if (!this.started && this.webView is { } webView && this.viewModel.WebViewUri is { } uri)
		{
			this.started = true;
			webView.Open(uri.ToString());
		}
	}

	private Task<string?> InvokeScriptAsync(string script)
	{
		if (this.webView is null || this.destroyed)
		{
			return Task.FromResult<string?>(null);
		}

		// The script is encoded into a JavaScript string literal, evaluated, and its value
		// JSON-stringified; for example "1+1" returns "2". The task is already complete, and any
		// reported error gives null.
		string wrappedScript = "String(JSON.stringify(eval(\"" + JavaScriptEncoder.Default.Encode(script) + "\")))";
		string result = this.webView.EvaluateJavaScript(wrappedScript, out string error);
		return Task.FromResult(string.IsNullOrEmpty(error) ? result : null);
	}

	private void WebView_OnButtonPress(object? sender, ButtonPressEventArgs e)
	{
		this.FocusRequested?.Invoke(this, EventArgs.Empty);
	}

	private IntPtr WebView_OnDecidePolicyForNewWindow(nint view, nint action, WebView.WebKitNavigationType type)
	{
		if (Uri.TryCreate(WebView.GetNavigationRequestUri(action), UriKind.Absolute, out var uri))
		{
			this.viewModel.HandleNewWindowRequested(uri);
		}

		// Returning zero creates no new window; the requested address goes to the view model
		// instead.
		return IntPtr.Zero;
	}

	private bool WebView_OnLoadChanged(nint webView, WebView.WebKitLoadEvent loadEvent, nint userData)
	{
		// Only the finished load event counts, so the theme sync runs once the page can receive
		// it.
		if (loadEvent == WebView.WebKitLoadEvent.WEBKIT_LOAD_FINISHED)
		{
			this.viewModel.HandlePageLoaded();
			this.viewModel.SyncThemeAsync();
		}

		return true;
	}

	private void WebView_OnScriptMessageReceived(IntPtr manager, IntPtr result)
	{
		this.viewModel.HandleWebMessage(WebView.GetJavascriptResultMessage(result));
	}
}
