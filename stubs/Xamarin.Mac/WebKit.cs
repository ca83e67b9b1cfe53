// Stand-in for macOS's WebKit framework (WKWebView and the legacy WebView): the types the macOS code
// names. No page is loaded here: a load fails at once through the navigation delegate, and scripts
// evaluate to an error.
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace WebKit
{
	public interface IWKNavigationDelegate : INativeObject
	{
		void DecidePolicy(WKWebView webView, WKNavigationAction navigationAction, Action<WKNavigationActionPolicy> decisionHandler) => decisionHandler(WKNavigationActionPolicy.Allow);
		void DecidePolicy(WKWebView webView, WKNavigationResponse navigationResponse, Action<WKNavigationResponsePolicy> decisionHandler) => decisionHandler(WKNavigationResponsePolicy.Allow);
		void DidStartProvisionalNavigation(WKWebView webView, WKNavigation navigation) { }
		void DidCommitNavigation(WKWebView webView, WKNavigation navigation) { }
		void DidFinishNavigation(WKWebView webView, WKNavigation navigation) { }
		void DidFailNavigation(WKWebView webView, WKNavigation navigation, NSError error) { }
		void DidFailProvisionalNavigation(WKWebView webView, WKNavigation navigation, NSError error) { }
		void DidReceiveAuthenticationChallenge(WKWebView webView, NSUrlAuthenticationChallenge challenge, Action<NSUrlSessionAuthChallengeDisposition, NSUrlCredential> completionHandler) => completionHandler(NSUrlSessionAuthChallengeDisposition.PerformDefaultHandling, null);
		void NavigationActionDidBecomeDownload(WKWebView webView, WKNavigationAction navigationAction, WKDownload download) { }
		void NavigationResponseDidBecomeDownload(WKWebView webView, WKNavigationResponse navigationResponse, WKDownload download) { }
	}

	public interface IWKUIDelegate : INativeObject { }
	public interface IWKScriptMessageHandler : INativeObject { void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message); }
	public interface IWKDownloadDelegate : INativeObject { }

	public class WKNavigationDelegate : NSObject, IWKNavigationDelegate
	{
		public WKNavigationDelegate() { }
		public WKNavigationDelegate(IntPtr handle) : base(handle) { }
		public WKNavigationDelegate(NativeHandle handle) : base(handle) { }
		protected WKNavigationDelegate(NSObjectFlag t) : base(t) { }
		public virtual void DecidePolicy(WKWebView webView, WKNavigationAction navigationAction, Action<WKNavigationActionPolicy> decisionHandler) => decisionHandler(WKNavigationActionPolicy.Allow);
		public virtual void DecidePolicy(WKWebView webView, WKNavigationResponse navigationResponse, Action<WKNavigationResponsePolicy> decisionHandler) => decisionHandler(WKNavigationResponsePolicy.Allow);
		public virtual void DidStartProvisionalNavigation(WKWebView webView, WKNavigation navigation) { }
		public virtual void DidCommitNavigation(WKWebView webView, WKNavigation navigation) { }
		public virtual void DidFinishNavigation(WKWebView webView, WKNavigation navigation) { }
		public virtual void DidFailNavigation(WKWebView webView, WKNavigation navigation, NSError error) { }
		public virtual void DidFailProvisionalNavigation(WKWebView webView, WKNavigation navigation, NSError error) { }
		public virtual void DidReceiveAuthenticationChallenge(WKWebView webView, NSUrlAuthenticationChallenge challenge, Action<NSUrlSessionAuthChallengeDisposition, NSUrlCredential> completionHandler) => completionHandler(NSUrlSessionAuthChallengeDisposition.PerformDefaultHandling, null);
		public virtual void NavigationActionDidBecomeDownload(WKWebView webView, WKNavigationAction navigationAction, WKDownload download) { }
		public virtual void NavigationResponseDidBecomeDownload(WKWebView webView, WKNavigationResponse navigationResponse, WKDownload download) { }
	}

	public class WKUIDelegate : NSObject, IWKUIDelegate
	{
		public WKUIDelegate() { }
		public WKUIDelegate(IntPtr handle) : base(handle) { }
		public WKUIDelegate(NativeHandle handle) : base(handle) { }
		protected WKUIDelegate(NSObjectFlag t) : base(t) { }
		public virtual WKWebView CreateWebView(WKWebView webView, WKWebViewConfiguration configuration, WKNavigationAction navigationAction, WKWindowFeatures windowFeatures) => null;
		public virtual void RunJavaScriptAlertPanel(WKWebView webView, string message, WKFrameInfo frame, Action completionHandler) => completionHandler();
		public virtual void RunJavaScriptConfirmPanel(WKWebView webView, string message, WKFrameInfo frame, Action<bool> completionHandler) => completionHandler(false);
		public virtual void RunJavaScriptTextInputPanel(WKWebView webView, string prompt, string defaultText, WKFrameInfo frame, Action<string> completionHandler) => completionHandler(null);
		public virtual void RunOpenPanel(WKWebView webView, WKOpenPanelParameters parameters, WKFrameInfo frame, Action<NSUrl[]> completionHandler) => completionHandler(null);
		public virtual void DidClose(WKWebView webView) { }
	}

	public class WKWebView : NSView
	{
		public WKWebView() { }
		public WKWebView(IntPtr handle) : base(handle) { }
		public WKWebView(NativeHandle handle) : base(handle) { }
		public WKWebView(NSCoder coder) : base(coder) { }
		protected WKWebView(NSObjectFlag t) : base(t) { }
		public WKWebView(CGRect frame, WKWebViewConfiguration configuration) : base(frame) { Configuration = configuration ?? new WKWebViewConfiguration(); }
		public virtual WKWebViewConfiguration Configuration { get; } = new WKWebViewConfiguration();
		public virtual IWKNavigationDelegate NavigationDelegate { get; set; }
		public virtual IWKUIDelegate UIDelegate { get; set; }
		public virtual NSUrl Url { get; private set; }
		public virtual string Title { get; private set; }
		public virtual bool IsLoading => false;
		public virtual bool CanGoBack => false;
		public virtual bool CanGoForward => false;
		public virtual double EstimatedProgress => 1;
		public virtual string CustomUserAgent { get; set; }
		public virtual bool AllowsLinkPreview { get; set; }
		public virtual bool AllowsMagnification { get; set; }
		public virtual nfloat Magnification { get; set; } = 1;
		public virtual WKWebsiteDataStore WeakDataStore => Configuration.WebsiteDataStore;
		WKNavigation Load(NSUrl url)
		{
			Url = url;
			var navigation = new WKNavigation();
			NavigationDelegate?.DidFailProvisionalNavigation(this, navigation, new NSError(NSError.NSUrlErrorDomain, -1009));
			return navigation;
		}
		public virtual WKNavigation LoadRequest(NSUrlRequest request) => Load(request?.Url);
		public virtual WKNavigation LoadHtmlString(string htmlString, NSUrl baseUrl) { Url = baseUrl; var n = new WKNavigation(); NavigationDelegate?.DidFinishNavigation(this, n); return n; }
		public virtual WKNavigation LoadHtmlString(NSString htmlString, NSUrl baseUrl) => LoadHtmlString((string)htmlString, baseUrl);
		public virtual WKNavigation LoadFileUrl(NSUrl url, NSUrl readAccessUrl) => Load(url);
		public virtual WKNavigation Reload() => Url == null ? null : Load(Url);
		public virtual void StopLoading() { }
		public virtual WKNavigation GoBack() => null;
		public virtual WKNavigation GoForward() => null;
		public virtual void EvaluateJavaScript(string javascript, Action<NSObject, NSError> completionHandler) => completionHandler?.Invoke(null, new NSError(new NSString("WKErrorDomain"), 4));
		public virtual void EvaluateJavaScript(NSString javascript, Action<NSObject, NSError> completionHandler) => EvaluateJavaScript((string)javascript, completionHandler);
		public virtual Task<NSObject> EvaluateJavaScriptAsync(string javascript) => Task.FromException<NSObject>(new NSErrorException(new NSError(new NSString("WKErrorDomain"), 4)));
		public virtual Task<NSObject> EvaluateJavaScriptAsync(NSString javascript) => EvaluateJavaScriptAsync((string)javascript);
		public virtual void StartDownload(NSUrlRequest request, Action<WKDownload> completionHandler) => completionHandler?.Invoke(new WKDownload { WebView = this });
		public virtual void ResumeDownload(NSData resumeData, Action<WKDownload> completionHandler) => completionHandler?.Invoke(new WKDownload { WebView = this });
		public virtual void WillOpenMenu(NSMenu menu, NSEvent theEvent) { }
		public static bool HandlesUrlScheme(string urlScheme) => urlScheme is "http" or "https" or "file" or "about" or "data" or "blob";
	}

	public class WKWebViewConfiguration : NSObject
	{
		public virtual WKPreferences Preferences { get; set; } = new WKPreferences();
		public virtual WKUserContentController UserContentController { get; set; } = new WKUserContentController();
		public virtual WKWebsiteDataStore WebsiteDataStore { get; set; } = WKWebsiteDataStore.DefaultDataStore;
		public virtual WKProcessPool ProcessPool { get; set; } = new WKProcessPool();
	}

	public class WKPreferences : NSObject
	{
		public virtual bool JavaScriptEnabled { get; set; } = true;
		public virtual bool JavaScriptCanOpenWindowsAutomatically { get; set; }
		public virtual bool JavaEnabled { get; set; }
		public virtual bool PlugInsEnabled { get; set; }
	}

	public class WKWebpagePreferences : NSObject { public virtual bool AllowsContentJavaScript { get; set; } = true; }

	public class WKUserContentController : NSObject
	{
		readonly List<WKUserScript> scripts = new();
		readonly Dictionary<string, IWKScriptMessageHandler> handlers = new();
		public virtual void AddUserScript(WKUserScript userScript) => scripts.Add(userScript);
		public virtual void AddScriptMessageHandler(IWKScriptMessageHandler scriptMessageHandler, string name) => handlers[name] = scriptMessageHandler;
		public virtual void RemoveScriptMessageHandler(string name) => handlers.Remove(name);
	}

	public class WKUserScript : NSObject
	{
		public WKUserScript(NSString source, WKUserScriptInjectionTime injectionTime, bool isForMainFrameOnly) { Source = source; InjectionTime = injectionTime; IsForMainFrameOnly = isForMainFrameOnly; }
		public virtual string Source { get; }
		public virtual WKUserScriptInjectionTime InjectionTime { get; }
		public virtual bool IsForMainFrameOnly { get; }
	}

	public class WKScriptMessage : NSObject
	{
		public virtual NSObject Body { get; init; }
		public virtual string Name { get; init; }
		public virtual WKWebView WebView { get; init; }
	}

	/// <summary>Website data kept in memory for this run.</summary>
	public class WKWebsiteDataStore : NSObject
	{
		public static WKWebsiteDataStore DefaultDataStore { get; } = new WKWebsiteDataStore { IsPersistent = true };
		public static WKWebsiteDataStore NonPersistentDataStore => new WKWebsiteDataStore();
		public static WKWebsiteDataStore Create(NSUuid identifier) => new WKWebsiteDataStore { IsPersistent = true, Identifier = identifier };
		public virtual bool IsPersistent { get; private set; }
		public virtual NSUuid Identifier { get; private set; }
		public virtual WKHttpCookieStore HttpCookieStore { get; } = new WKHttpCookieStore();
	}

	public class WKHttpCookieStore : NSObject
	{
		readonly List<NSHttpCookie> cookies = new();
		internal void Clear() { lock (cookies) cookies.Clear(); }
		public virtual void GetAllCookies(Action<NSHttpCookie[]> completionHandler) { NSHttpCookie[] all; lock (cookies) all = cookies.ToArray(); completionHandler(all); }
		public virtual Task<NSHttpCookie[]> GetAllCookiesAsync() { lock (cookies) return Task.FromResult(cookies.ToArray()); }
		public virtual void SetCookie(NSHttpCookie cookie, Action completionHandler) { lock (cookies) { cookies.RemoveAll(c => c.Name == cookie.Name && c.Domain == cookie.Domain && c.Path == cookie.Path); cookies.Add(cookie); } completionHandler?.Invoke(); }
		public virtual Task SetCookieAsync(NSHttpCookie cookie) { SetCookie(cookie, null); return Task.CompletedTask; }
		public virtual void DeleteCookie(NSHttpCookie cookie, Action completionHandler) { lock (cookies) cookies.Remove(cookie); completionHandler?.Invoke(); }
		public virtual Task DeleteCookieAsync(NSHttpCookie cookie) { DeleteCookie(cookie, null); return Task.CompletedTask; }
	}

	public class WKNavigation : NSObject { }

	public class WKNavigationAction : NSObject
	{
		public virtual NSUrlRequest Request { get; init; }
		public virtual WKFrameInfo TargetFrame { get; init; }
		public virtual bool ShouldPerformDownload { get; init; }
		public virtual NSEventModifierMask ModifierFlags { get; init; }
	}

	public class WKNavigationResponse : NSObject
	{
		public virtual NSUrlResponse Response { get; init; }
		public virtual bool CanShowMimeType { get; init; }
	}

	public class WKFrameInfo : NSObject
	{
		public virtual bool MainFrame { get; init; }
		public virtual NSUrlRequest Request { get; init; }
		public virtual WKWebView WebView { get; init; }
	}

	public class WKWindowFeatures : NSObject
	{
		public virtual NSNumber Width { get; init; }
		public virtual NSNumber Height { get; init; }
	}

	public class WKOpenPanelParameters : NSObject
	{
		public virtual bool AllowsMultipleSelection { get; init; }
		public virtual bool AllowsDirectories { get; init; }
	}

	public class WKProcessPool : NSObject { }

	public class WKDownload : NSObject
	{
		public virtual NSUrlRequest OriginalRequest { get; init; }
		public virtual WKWebView WebView { get; internal set; }
		public virtual NSProgress Progress { get; } = new NSProgress();
		public virtual IWKDownloadDelegate Delegate { get; set; }
		public virtual void Cancel(Action<NSData> completionHandler) => completionHandler?.Invoke(null);
		public virtual Task<NSData> CancelAsync() => Task.FromResult<NSData>(null);
	}

	public enum WKNavigationType : long { LinkActivated, FormSubmitted, BackForward, Reload, FormResubmitted, Other = -1 }
	public enum WKNavigationActionPolicy : long { Cancel, Allow, Download }
	public enum WKNavigationResponsePolicy : long { Cancel, Allow, Download }
	public enum WKUserScriptInjectionTime : long { AtDocumentStart, AtDocumentEnd }

	// The legacy WebView.
	public delegate NSMenuItem[] WebViewGetContextMenuItems(WebView sender, NSDictionary forElement, NSMenuItem[] defaultMenuItems);

	public class WebView : NSView
	{
		public WebView() { }
		public WebView(IntPtr handle) : base(handle) { }
		public WebView(NativeHandle handle) : base(handle) { }
		public WebView(NSCoder coder) : base(coder) { }
		protected WebView(NSObjectFlag t) : base(t) { }
		public WebView(CGRect frame, string frameName, string groupName) : base(frame) { }
		public virtual WebFrame MainFrame => mainFrame ??= new WebFrame(this);
		WebFrame mainFrame;
		public virtual string MainFrameUrl { get => MainFrame.Url?.AbsoluteString; set => MainFrame.LoadRequest(NSUrlRequest.FromUrl(new NSUrl(value))); }
		public virtual string CustomUserAgent { get; set; }
		/// <summary>Builds the page's context menu; null leaves the menu empty.</summary>
		public WebViewGetContextMenuItems UIGetContextMenuItems { get; set; }
		public virtual bool IsLoading => false;
		public virtual NSObject PolicyDelegate { get; set; }
		public virtual NSObject FrameLoadDelegate { get; set; }
		public virtual NSObject ResourceLoadDelegate { get; set; }
		public virtual NSObject UIDelegate { get; set; }
		public virtual void StopLoading(NSObject sender) { }
		public virtual void Reload(NSObject sender) { }
		public virtual WebPreferences Preferences { get; set; } = new WebPreferences();
		public virtual DomDocument MainFrameDocument => MainFrame.DomDocument;
		public virtual WebScriptObject WindowScriptObject => windowScriptObject ??= new WebScriptObject();
		private WebScriptObject windowScriptObject;
		public virtual string MainFrameTitle => string.Empty;
		// No load succeeds here, so the back-forward list stays empty.
		public virtual bool CanGoBack() => false;
		public virtual bool CanGoForward() => false;
		public virtual bool GoBack() => false;
		public virtual bool GoForward() => false;
		public virtual void Close() => MainFrame.StopLoading();
		public static bool CanShowMimeType(string mimeType) => mimeType != null && (mimeType.StartsWith("text/") || mimeType.StartsWith("image/"));
		public static void DecideUse(NSObject decisionToken) { }
		public static void DecideIgnore(NSObject decisionToken) { }
	}

	public class WebFrame : NSObject
	{
		internal WebFrame(WebView webView) { WebView = webView; }
		public WebFrame(IntPtr handle) : base(handle) { }
		public virtual WebView WebView { get; }
		internal NSUrl Url { get; private set; }
		public virtual WebDataSource DataSource { get; private set; }
		public virtual WebFrameView FrameView => new(WebView);
		public virtual WebFrame ParentFrame => null;
		public virtual DomDocument DomDocument { get; private set; }
		public virtual void LoadRequest(NSUrlRequest request)
		{
			Url = request?.Url;
			DataSource = new WebDataSource(request);
			(WebView?.FrameLoadDelegate as WebFrameLoadDelegate)?.FailedProvisionalLoad(WebView, new NSError(NSError.NSUrlErrorDomain, -1009), this);
		}
		public virtual void LoadHtmlString(string htmlString, NSUrl baseUrl) { Url = baseUrl; DataSource = new WebDataSource(null); DomDocument = new DomDocument(); (WebView?.FrameLoadDelegate as WebFrameLoadDelegate)?.FinishedLoad(WebView, this); }
		public virtual void StopLoading() { }
		public virtual void Reload() { }
	}

	/// <summary>The view that shows a frame; its document view is the web view itself.</summary>
	public class WebFrameView : NSView
	{
		internal WebFrameView(WebView webView) { DocumentView = webView; }
		public virtual NSView DocumentView { get; }
	}

	public class WebDataSource : NSObject
	{
		internal WebDataSource(NSUrlRequest request) { Request = request; }
		public virtual NSUrlRequest Request { get; }
		public virtual NSUrlResponse Response => null;
		public virtual NSData Data => null;
	}

	public class WebPreferences : NSObject
	{
		public virtual bool JavaEnabled { get; set; }
		public virtual bool JavaScriptEnabled { get; set; } = true;
		public virtual bool PlugInsEnabled { get; set; }
	}

	public class DomDocument : NSObject
	{
		/// <summary>No page is parsed here, so a document holds no elements.</summary>
		public virtual DomNodeList GetElementsByTagName(string tagName) => new DomNodeList();
	}

	public class DomNodeList : NSObject
	{
		readonly List<DomNode> nodes = new();
		public virtual int Count => nodes.Count;
		public virtual DomNode this[int index] => nodes[index];
	}

	public class DomNode : NSObject
	{
	}

	public class DomElement : DomNode
	{
		readonly Dictionary<string, string> attributes = new();
		public virtual string GetAttribute(string name) => attributes.TryGetValue(name, out var value) ? value : null;
		public virtual void SetAttribute(string name, string value) => attributes[name] = value;
	}

	// The page's script scope: the stand-in view runs no script, so an evaluation yields no result.
	public class WebScriptObject : NSObject
	{
		public virtual NSObject EvaluateWebScript(string script) => null;
	}

	public class DomHtmlElement : DomElement
	{
		/// <summary>No page runs here: a click reaches no handler.</summary>
		public virtual void Click() { }
		public virtual string ClassName { get; set; }
		public virtual string InnerText { get; set; }
	}

	public class WebPolicyDelegate : NSObject
	{
		public WebPolicyDelegate() { }
		public WebPolicyDelegate(IntPtr handle) : base(handle) { }
		public WebPolicyDelegate(NativeHandle handle) : base(handle) { }
		protected WebPolicyDelegate(NSObjectFlag t) : base(t) { }
		public static readonly NSString WebActionNavigationTypeKey = new NSString("WebActionNavigationTypeKey");
		public static readonly NSString WebActionOriginalUrlKey = new NSString("WebActionOriginalURLKey");
		public static readonly NSString WebActionElementKey = new NSString("WebActionElementKey");
		public static void DecideUse(NSObject decisionToken) { }
		public static void DecideIgnore(NSObject decisionToken) { }
		public virtual void DecidePolicyForNavigation(WebView webView, NSDictionary actionInformation, NSUrlRequest request, WebFrame frame, NSObject decisionToken) => DecideUse(decisionToken);
		public virtual void DecidePolicyForNewWindow(WebView webView, NSDictionary actionInformation, NSUrlRequest request, string newFrameName, NSObject decisionToken) => DecideUse(decisionToken);
		public virtual void DecidePolicyForMimeType(WebView webView, string mimeType, NSUrlRequest request, WebFrame frame, NSObject decisionToken) => DecideUse(decisionToken);
	}

	public class WebFrameLoadDelegate : NSObject
	{
		public WebFrameLoadDelegate() { }
		public WebFrameLoadDelegate(IntPtr handle) : base(handle) { }
		public WebFrameLoadDelegate(NativeHandle handle) : base(handle) { }
		protected WebFrameLoadDelegate(NSObjectFlag t) : base(t) { }
		public virtual void StartedProvisionalLoad(WebView sender, WebFrame forFrame) { }
		public virtual void CommitedLoad(WebView sender, WebFrame forFrame) { }
		public virtual void FinishedLoad(WebView sender, WebFrame forFrame) { }
		public virtual void FailedProvisionalLoad(WebView sender, NSError error, WebFrame forFrame) { }
	}

	public class WebUIDelegate : NSObject
	{
		public WebUIDelegate() { }
		public WebUIDelegate(IntPtr handle) : base(handle) { }
		public WebUIDelegate(NativeHandle handle) : base(handle) { }
		protected WebUIDelegate(NSObjectFlag t) : base(t) { }
		public virtual WebView UICreateWebView(WebView sender, NSUrlRequest request) => null;
		public virtual WebView UICreateModalDialog(WebView sender, NSUrlRequest request) => null;
		public virtual void UIRunModal(WebView sender) { }
		public virtual void UIRunJavaScriptAlertPanel(WebView sender, string withMessage) { }
		public virtual void UIRunJavaScriptAlertPanelMessage(WebView sender, string withMessage, WebFrame initiatedByFrame) { }
		public virtual bool UIRunJavaScriptConfirmPanel(WebView sender, string withMessage) => false;
		public virtual bool UIRunJavaScriptConfirmationPanel(WebView sender, string withMessage, WebFrame initiatedByFrame) => false;
		public virtual string UIRunJavaScriptTextInputPanel(WebView sender, string prompt, string defaultText) => null;
		public virtual string UIRunJavaScriptTextInputPanelWithFrame(WebView sender, string prompt, string defaultText, WebFrame initiatedByFrame) => null;
		public virtual NSMenuItem[] UIGetContextMenuItems(WebView sender, NSDictionary forElement, NSMenuItem[] defaultMenuItems) => defaultMenuItems;
	}

	public class WebResourceLoadDelegate : NSObject
	{
		public WebResourceLoadDelegate() { }
		public WebResourceLoadDelegate(IntPtr handle) : base(handle) { }
		public WebResourceLoadDelegate(NativeHandle handle) : base(handle) { }
		protected WebResourceLoadDelegate(NSObjectFlag t) : base(t) { }
		public virtual NSUrlRequest OnSendRequest(WebView sender, NSObject identifier, NSUrlRequest request, NSUrlResponse redirectResponse, WebDataSource dataSource) => request;
	}

	public enum WebNavigationType : long { LinkClicked, FormSubmitted, BackForward, Reload, FormResubmitted, Other }
}

namespace Foundation
{
	public class NSProgress : NSObject
	{
		public virtual long TotalUnitCount { get; set; }
		public virtual long CompletedUnitCount { get; set; }
		public virtual bool Cancelled { get; private set; }
		public virtual void Cancel() => Cancelled = true;
	}
}
