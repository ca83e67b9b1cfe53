/*
 * Hosts one browser tab for a web connection as a vertical box that stacks a toolbar, a WebView
 * and a find bar; the page acts as the toolbar's controller. WebView callbacks for loads,
 * downloads, new windows and authentication become toolbar updates and events for the owner. On
 * the primary page it also runs refresh timers and the auto-login flow. In that flow, scripts
 * injected at document start post messages such as USERNAME_FOUND, and the page answers with
 * encoded values through JavaScript, but only when the current origin passes the check. Callers
 * construct the page, call Configure, then LoadHome, and finally Close.
 */
using Daldevel.NativeSessions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Text.Encodings.Web;
using System.Timers;
using Client.Interfaces;
using Client.Managers;
using WebView = Client.Controls.WebView;

namespace Client.Views.Controls.WebBrowser
{
    public class WebBrowserPage : Box, IWebBrowserToolbarController
    {
        /// <summary>
        /// These are the bounds for webView.ZoomLevel in ZoomIn and ZoomOut. Zoom(double) rounds
        /// its argument but does not clamp it to them.
        /// </summary>
        private const double MAX_SCROLL_FACTOR = 5;
        private const double MIN_SCROLL_FACTOR = 0.3;

        /// <summary>
        /// Raised from the new-window callback with the requested URI, so the owner can open it as
        /// a tab.
        /// </summary>
        public event Action<string> NewTabRequested;
        public event Action<nint> DownloadStarted;
        public event Action<Widget> OpenDownloadsRequested;
        /// <summary>
        /// Raised by UpdateTitle on load commit and load finish; read CurrentTitle for the new
        /// text.
        /// </summary>
        public event Action<WebBrowserPage> TitleChanged;

        public bool CanFind => true;
        public bool CanGoBack => webView?.CanGoBack ?? false;
        public bool CanGoForward => webView?.CanGoForward ?? false;
        public bool IsPrimary => isPrimary;
        public bool SupportAutoFillLogin => webConnection?.CanAutoFill ?? false;
        public bool SupportTypingMacro => !string.IsNullOrEmpty(connection?.Events.AfterConnectionTypingMacro);
        public string CurrentTitle { get; private set; }
        public TabHeader Header { get; set; }
        /// <summary>
        /// True when Configure finds no OTP control configured, or after the OTP code has been
        /// filled. While it is false and scripts are injected, a finished load fills again so an
        /// OTP page after the login page is handled.
        /// </summary>
        private bool OTPSetted { get; set; }
        private bool IgnoresCertificateAuthentication => webConnection?.IgnoreCertificateAuthentication ?? false;

        /// <summary>
        /// Basic and Digest challenges are answered automatically only in Basic mode with both user
        /// name and password non-empty.
        /// </summary>
        private bool CanAutoFillBasicCredentials =>
            webConnection != null
            && !string.IsNullOrEmpty(webConnection.WebBrowserUserName)
            && !string.IsNullOrEmpty(webConnection.WebBrowserPassword)
            && webConnection.AuthenticationMode == WebBrowserAuthenticationMode.Basic;

        /// <summary>
        /// True when nothing was submitted yet or the last submission is more than 60 seconds old.
        /// For example, a load finishing 30 seconds after SUBMITED gives 30 &gt; 60, which is
        /// false, so the normal auto-fill branch is skipped for that load.
        /// </summary>
        private bool IsNotSubmittedExpired => !submittedDate.HasValue || (DateTime.Now - submittedDate.Value).TotalSeconds > 60;

        private readonly ConnectionEngine engine;
        private readonly Connection connection;
        private readonly IWebConnection webConnection;
        private readonly bool isPrimary;
        /// <summary>
        /// Created only for primary pages with AutomaticRefresh; otherwise null.
        /// </summary>
        private readonly System.Timers.Timer autoRefreshTimer;
        /// <summary>
        /// Created only for primary pages with a positive DelayedRefreshTime; it stops itself on
        /// its first tick.
        /// </summary>
        private readonly System.Timers.Timer delayedRefreshTimer;
        private readonly WebBrowserSearchBar searchBar;
        private readonly WebBrowserToolbar toolbar;
        private readonly WebView webView;

        /// <summary>
        /// Set when the scripts report SUBMITED or when the Enter keystroke is sent. It is cleared
        /// at a user navigation when AutoFillOnEveryPageNavigation is on.
        /// </summary>
        private bool alreadySubmitted;
        private bool alreadyInjected;
        /// <summary>
        /// Lets the load started by SubmitAutoFill keep the submitted state; LoadChangedHandler
        /// clears it at every load start.
        /// </summary>
        private bool navigationTriggeredByAutofill;
        private DateTime? submittedDate;
        private string homeUrl;

        public static string GetDisplayTitle(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return UIResources.lblNewTab;
            }

            try
            {
                Uri uri = new(url);
                return string.IsNullOrEmpty(uri.Host) ? url : uri.Host;
            }
            catch
            {
                return url;
            }
        }

        /// <summary>
        /// Primary pages need a non-null webConnection, because its refresh, toolbar and favicon
        /// settings are read here without a null check.
        /// </summary>
        public WebBrowserPage(ConnectionEngine engine, Connection connection, IWebConnection webConnection, bool isPrimary) : base(Orientation.Vertical, 0)
        {
            this.engine = engine;
            this.connection = connection;
            this.webConnection = webConnection;
            this.isPrimary = isPrimary;
            Visible = true;
            Expand = true;

            webView = new WebView(WebBrowserManager.GetPrivateSessionMode(this.webConnection), this.webConnection?.IgnoreCertificateErrors ?? false)
            {
                Visible = true,
                Vexpand = true,
                Hexpand = true
            };
            webView.OnDownloadStartedHandler += OnDownloadStarted;
            webView.OnDecidePolicyHandler += OnDecidePolicy;
            webView.OnDecidePolicyForNewWindowActionHandler += OnDecidePolicyNewWindow;
            webView.OnLoadChanged += LoadChangedHandler;
            webView.AcceptCookies();

            if (this.isPrimary && this.webConnection.AutomaticRefresh)
            {
                // AutomaticRefreshTime is in minutes: 5 gives 5 * 60 * 1000 = 300000 ms.
                // System.Timers.Timer repeats by default, so this reloads every five minutes,
                // counted from the last finished load.
                autoRefreshTimer = new(this.webConnection.AutomaticRefreshTime * 60 * 1000);
                autoRefreshTimer.Elapsed += AutoRefreshTimer_Tick;
                autoRefreshTimer.Start();
            }

            if (this.isPrimary && this.webConnection.DelayedRefreshTime > 0)
            {
                // DelayedRefreshTime is in seconds: 10 gives 10000 ms before the single reload.
                delayedRefreshTimer = new(this.webConnection.DelayedRefreshTime * 1000);
                delayedRefreshTimer.Elapsed += DelayedRefreshTimer_Tick;
                delayedRefreshTimer.Start();
            }

            // Secondary pages always show the toolbar. The primary page shows it only when
            // ShowToolbar is set, and only the primary page gets the connection's favicon.
            toolbar = new WebBrowserToolbar
            {
                Controller = this,
                Visible = !this.isPrimary || this.webConnection.ShowToolbar,
                CurrentConnection = this.connection,
                Favicon = this.isPrimary && this.webConnection.ShowFavicon ? this.connection.GetSmallImage(this.engine) : null
            };

            searchBar = new WebBrowserSearchBar(webView);

            // The order of the Add calls sets the layout: toolbar on top, web view in the middle,
            // search bar at the bottom.
            Add(toolbar);
            Add(webView);
            Add(searchBar);

            ShowAll();

            // The web view must receive scroll and smooth-scroll events for OnMouseScroll to see
            // Ctrl+wheel zoom.
            webView.Events |= EventMask.ScrollMask | EventMask.SmoothScrollMask;
            webView.ScrollEvent += OnMouseScroll;
        }

        /// <summary>
        /// Call after construction and before LoadHome, so the proxy and the authentication hook
        /// are in place for the first request.
        /// </summary>
        public void Configure()
        {
            WebBrowserManager.SetProxy(webView, connection);

            // The hook is attached only when it has work to do: cancelling client-certificate
            // requests, or answering Basic or Digest challenges on the primary page.
            if (IgnoresCertificateAuthentication || (isPrimary && CanAutoFillBasicCredentials))
            {
                webView.OnAuthenticateHandler += OnAuthenticate;
            }

            if (!isPrimary)
            {
                return;
            }

            OTPSetted = string.IsNullOrEmpty(webConnection.OTPControlId);
        }

        /// <summary>
        /// The toolbar, the title and NavigateHome use homeUrl, while the page actually opened is
        /// openUrl when one is given.
        /// </summary>
        public void LoadHome(string homeUrl, string openUrl = null)
        {
            this.homeUrl = homeUrl;
            toolbar.Url = homeUrl;
            CurrentTitle = GetDisplayTitle(homeUrl);
            webView.Open(openUrl ?? homeUrl);
        }

        /// <summary>
        /// Replays INPUT records into the web view. A record without the key-up flag is a press,
        /// and the scan field is cast directly to a Gdk key.
        /// </summary>
        public void DispatchInput(INPUT[] inputs)
        {
            foreach (var item in inputs)
            {
                var input = item;
                var isKeyDown = (input.Data.Keyboard.Flags & (uint)KeyEventFlags.KEYEVENTF_KEYUP) == 0;
                var key = (Gdk.Key)input.Data.Keyboard.Scan;

                // A record with no scan code but virtual key 13 is sent as Return instead of key
                // 0.
                if (key == 0 && input.Data.Keyboard.Vk == 13)
                {
                    KeyboardManager.SendKey(Gdk.Key.Return, isKeyDown, webView);
                }
                else
                {
                    KeyboardManager.SendKey(key, isKeyDown, webView);
                }
            }
        }

        public void ExecuteTypingMacro()
        {
            if (connection == null || !SupportTypingMacro)
            {
                return;
            }

            // Focus moves to the web view first so the macro's keystrokes land in the page.
            webView.GrabFocus();
            EventManager.ExecuteTypingMacro(connection);
        }

        /// <summary>
        /// submited reports the submitted state as it was before this call. The fill is skipped
        /// only when scripts are injected, a submit has already happened and the caller passes
        /// true.
        /// </summary>
        public void FillAutoLogin(bool alreadySubmitedValue, out bool submited)
        {
            submited = alreadySubmitted;
            if (alreadyInjected && alreadySubmitted && alreadySubmitedValue)
            {
                return;
            }

            WebBrowserManager.FillAutoLogin(engine, webView, webConnection, connection, alreadySubmitedValue);
        }

        public void Find()
        {
            if (!CanFind)
            {
                return;
            }

            searchBar.Visible = true;
        }

        public void GoBack() => webView.GoBack();

        public void GoForward() => webView.GoForward();

        public void Navigate() => webView.Open(toolbar.Url);

        public void NavigateHome() => webView.Open(homeUrl);

        public void OpenDownloads() => OpenDownloadsRequested?.Invoke(toolbar.DownloadButton);

        public void RefreshPage() => webView.ReloadPage(false);

        public void Stop()
        {
            webView.StopLoading();
            toolbar.StopProgressRoller();
        }

        /// <summary>
        /// Rounds to one decimal with ties to even (1.25 becomes 1.2). It does not clamp, and it
        /// leaves toolbar.Zoom unchanged.
        /// </summary>
        public void Zoom(double factor)
        {
            webView.ZoomLevel = double.Round(factor, 1);
        }

        public void ZoomIn()
        {
            if (webView.ZoomLevel >= MAX_SCROLL_FACTOR)
            {
                return;
            }

            // Rounding each 0.1 step keeps the level at one decimal instead of accumulating
            // floating-point error. Min caps the level at 5, and the toolbar is kept in sync.
            webView.ZoomLevel = Math.Min(double.Round(webView.ZoomLevel + 0.1, 1), MAX_SCROLL_FACTOR);
            toolbar.Zoom = webView.ZoomLevel;
        }

        public void ZoomOut()
        {
            if (webView.ZoomLevel <= MIN_SCROLL_FACTOR)
            {
                return;
            }

            // Same stepping downward, floored at 0.3: from 0.4 the level becomes 0.3, and later
            // calls return early.
            webView.ZoomLevel = Math.Max(double.Round(webView.ZoomLevel - 0.1, 1), MIN_SCROLL_FACTOR);
            toolbar.Zoom = webView.ZoomLevel;
        }

        public void SetDownloadIndicator(bool ongoing, bool complete)
        {
            toolbar.SetDownloadState(ongoing, complete);
        }

        /// <summary>
        /// Disposes the refresh timers, which exist only on primary pages, and detaches the WebView
        /// and scroll handlers this page attaches, so callbacks stop reaching it.
        /// </summary>
        public void Close()
        {
            if (autoRefreshTimer != null)
            {
                autoRefreshTimer.Elapsed -= AutoRefreshTimer_Tick;
                autoRefreshTimer.Dispose();
            }

            if (delayedRefreshTimer != null)
            {
                delayedRefreshTimer.Elapsed -= DelayedRefreshTimer_Tick;
                delayedRefreshTimer.Dispose();
            }

            webView.OnAuthenticateHandler -= OnAuthenticate;
            webView.OnDownloadStartedHandler -= OnDownloadStarted;
            webView.OnDecidePolicyHandler -= OnDecidePolicy;
            webView.OnDecidePolicyForNewWindowActionHandler -= OnDecidePolicyNewWindow;
            webView.OnLoadChanged -= LoadChangedHandler;
            webView.ScrollEvent -= OnMouseScroll;
            webView.OnScriptMessageReceivedHandler -= OnWebViewAutoFillMessageReceived;
        }

        /// <summary>
        /// Returns true when the request is handled here, and false to leave it to default
        /// handling.
        /// </summary>
        private bool OnAuthenticate(nint view, nint request, nint userData)
        {
            // Client-certificate requests are cancelled only when certificate authentication is to
            // be ignored; otherwise they fall through.
            if (WebView.IsClientCertificateRequest(request))
            {
                if (!IgnoresCertificateAuthentication)
                {
                    return false;
                }

                WebView.CancelAuthenticationRequest(request);
                return true;
            }

            if (!isPrimary || !CanAutoFillBasicCredentials)
            {
                return false;
            }

            var scheme = WebView.GetAuthenticationScheme(request);

            if (scheme != WebView.WebKitAuthenticationScheme.WEBKIT_AUTHENTICATION_SCHEME_HTTP_BASIC
                && scheme != WebView.WebKitAuthenticationScheme.WEBKIT_AUTHENTICATION_SCHEME_HTTP_DIGEST)
            {
                return false;
            }

            // A retry means the stored credentials were already rejected, so the user sees an
            // error instead of the same credentials being sent again.
            if (WebView.RequestIsRetry(request))
            {
                UIManager.ShowErrorMessage(MsgResources.InvalidAuthentication);
                return true;
            }

            // With persistence NONE, WebKit does not keep these credentials after this request.
            var creds = WebView.CreateWebKitCredential(
                webConnection.WebBrowserUserName,
                webConnection.WebBrowserPassword,
                WebView.WebKitCredentialPersistence.WEBKIT_CREDENTIAL_PERSISTENCE_NONE);

            WebView.AuthenticateRequest(request, creds);
            return true;
        }

        private bool OnDecidePolicy(nint view, nint decision, WebView.WebKitPolicyDecisionType type)
        {
            return WebView.TryDownloadUnsupportedResponse(decision, type);
        }

        /// <summary>
        /// Returning zero means no new web view is created; the URI goes to NewTabRequested, and a
        /// request without a URI is dropped.
        /// </summary>
        private nint OnDecidePolicyNewWindow(nint view, nint action, WebView.WebKitNavigationType type)
        {
            var uri = WebView.GetNavigationRequestUri(action);
            if (!string.IsNullOrEmpty(uri))
            {
                NewTabRequested?.Invoke(uri);
            }

            return nint.Zero;
        }

        private void OnDownloadStarted(nint contentManager, nint dl, nint userData)
        {
            DownloadStarted?.Invoke(dl);
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the reload goes through
        /// ThreadManager.Invoke.
        /// </summary>
        private void AutoRefreshTimer_Tick(object sender, EventArgs args)
        {
            ThreadManager.Invoke(RefreshPage, false, false);
        }

        private void DelayedRefreshTimer_Tick(object sender, EventArgs args)
        {
            // Stopping on the first tick turns the repeating timer into a single delayed reload.
            delayedRefreshTimer.Stop();
            ThreadManager.Invoke(RefreshPage, false, false);
        }

        /// <summary>
        /// Only the primary page injects, and only once. The message handler is hooked before the
        /// scripts are added. The auto-fill script goes into the top frame and the field finder
        /// into all frames, both at document start.
        /// </summary>
        private void InjectAutoLoginScript(bool reset = false)
        {
            void InjectScript()
            {
                webView.RegisterScriptMessageHandler("autoFillListener");
                webView.AddScript(WebBrowserManager.PrepareAutoFillScript(engine, webConnection, connection), WebView.WebKitUserContentInjectedFrames.WEBKIT_USER_CONTENT_INJECT_TOP_FRAME, WebView.WebKitUserScriptInjectionTime.WEBKIT_USER_SCRIPT_INJECT_AT_DOCUMENT_START, null, null);
                webView.AddScript(WebBrowserManager.FieldFinderScript, WebView.WebKitUserContentInjectedFrames.WEBKIT_USER_CONTENT_INJECT_ALL_FRAMES, WebView.WebKitUserScriptInjectionTime.WEBKIT_USER_SCRIPT_INJECT_AT_DOCUMENT_START, null, null);
                alreadyInjected = true;
            }

            if (!isPrimary || alreadyInjected)
            {
                return;
            }

            webView.OnScriptMessageReceivedHandler += OnWebViewAutoFillMessageReceived;
            InjectScript();
        }

        private bool LoadChangedHandler(nint webview, WebView.WebKitLoadEvent loadEvent, nint userData)
        {
            switch (loadEvent)
            {
                case WebView.WebKitLoadEvent.WEBKIT_LOAD_STARTED:
                    toolbar.StartProgressRoller();

                    // With AutoFillOnEveryPageNavigation, each navigation not started by
                    // SubmitAutoFill clears the submitted state, so the next finished load fills
                    // again.
                    if (webConnection?.AutoFillOnEveryPageNavigation == DefaultBoolean.True && !navigationTriggeredByAutofill)
                    {
                        alreadySubmitted = false;
                        submittedDate = null;
                    }

                    navigationTriggeredByAutofill = false;

                    // Injection is requested when there are custom fields or when any user name,
                    // password, domain or OTP control id is set. InjectAutoLoginScript ignores
                    // repeat calls.
                    if (webConnection != null
                        && ((!alreadyInjected && webConnection.CustomAutoFillHtmlItems.Length != 0)
                        || !string.IsNullOrEmpty(webConnection.UserNameControlId)
                        || !string.IsNullOrEmpty(webConnection.PasswordControlId)
                        || !string.IsNullOrEmpty(webConnection.DomainControlId)
                        || !string.IsNullOrEmpty(webConnection.OTPControlId)))
                    {
                        InjectAutoLoginScript();
                    }
                    break;

                // At commit the new URI is known, so the address field and the title follow
                // redirects before loading ends.
                case WebView.WebKitLoadEvent.WEBKIT_LOAD_COMMITED:
                    toolbar.Url = webView.GetUri();
                    UpdateTitle();
                    break;

                case WebView.WebKitLoadEvent.WEBKIT_LOAD_FINISHED:
                    // Example: the first finished load fills with false. After SUBMITED, loads
                    // within 60 seconds skip the first branch, but an OTP control that is not yet
                    // filled makes the second branch fill again. Once submitted with OTPSetted
                    // true, the argument is true and FillAutoLogin skips. Both branches need the
                    // origin check to pass.
                    var canAutoFillForCurrentUrl = isPrimary && IsAutoFillAllowedForCurrentOrigin();
                    if (canAutoFillForCurrentUrl && webConnection != null && webConnection.AutoFillLogin && IsNotSubmittedExpired)
                    {
                        FillAutoLogin(alreadySubmitted && OTPSetted, out _);
                    }
                    else if (canAutoFillForCurrentUrl && !OTPSetted && alreadyInjected)
                    {
                        FillAutoLogin(false, out _);
                    }

                    // Restarting here makes the refresh interval count from the last finished
                    // load.
                    ResetAutoRefreshTimer();
                    toolbar.StopProgressRoller();
                    toolbar.SetControlStates();
                    UpdateTitle();
                    break;
            }

            return true;
        }

        /// <summary>
        /// ConnectBefore runs this ahead of the web view's handlers, so RetVal true keeps
        /// Ctrl+scroll from also scrolling the page.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnMouseScroll(object sender, ScrollEventArgs args)
        {
            if ((args.Event.State & ModifierType.ControlMask) == 0)
            {
                return;
            }

            args.RetVal = true;

            switch (args.Event.Direction)
            {
                case ScrollDirection.Up:
                // For direction value 4, the sign of DeltaY decides: negative zooms in, positive
                // zooms out, and zero falls to default.
                case (ScrollDirection)4 when args.Event.DeltaY < 0:
                    ZoomIn();
                    break;
                case ScrollDirection.Down:
                case (ScrollDirection)4 when args.Event.DeltaY > 0:
                    ZoomOut();
                    break;
                default:
                    // Other directions are passed on to the web view.
                    args.RetVal = false;
                    break;
            }
        }

        /// <summary>
        /// Handles messages from the injected scripts. Nothing is done for an empty message or when
        /// the current origin fails the auto-fill check.
        /// </summary>
        private void OnWebViewAutoFillMessageReceived(nint manager, nint result)
        {
            var value = WebView.GetJavascriptResultMessage(result);

            if (string.IsNullOrEmpty(value) || !IsAutoFillAllowedForCurrentOrigin())
            {
                return;
            }

            if (value == "SUBMITED")
            {
                alreadySubmitted = true;
                submittedDate = DateTime.Now;
            }

            // "CUSTOM_FIELD_2_FOUND" splits into CUSTOM, FIELD, 2 and FOUND. Index 2 must lie
            // within CustomAutoFillHtmlItems, and only FOUND pushes item 2's value through
            // setCustomField2.
            if (value.StartsWith("CUSTOM_FIELD"))
            {
                var values = value.Split("_");
                if (values.Length < 4 || !int.TryParse(values[2], out var index) || index < 0 || index >= webConnection.CustomAutoFillHtmlItems.Length)
                {
                    return;
                }

                var fieldValue = webConnection.CustomAutoFillHtmlItems[index].Value;
                if (values[3] == "FOUND")
                {
                    webView.ExecuteJavaScript($"window.top.autoFill.setCustomField{index}({EncodeJavaScriptString(fieldValue)})");
                }
            }

            switch (value)
            {
                case "USERNAME_FOUND":
                    webView.ExecuteJavaScript("window.top.autoFill.setUsername(" + EncodeJavaScriptString(webConnection.WebBrowserUserName) + ")");
                    break;

                case "PASSWORD_FOUND":
                    webView.ExecuteJavaScript("window.top.autoFill.setPassword(" + EncodeJavaScriptString(webConnection.WebBrowserPassword) + ")");
                    break;

                case "DOMAIN_FOUND":
                    webView.ExecuteJavaScript("window.top.autoFill.setDomain(" + EncodeJavaScriptString(webConnection.WebBrowserDomain) + ")");
                    break;

                case "OTP_FOUND":
                    // A fresh OTP code is generated when the field is found, and OTPSetted then
                    // stops further OTP fills.
                    var otpResult = OtpHelper.Generate(engine, connection, true, true);
                    webView.ExecuteJavaScript("window.top.autoFill.setOTP(" + EncodeJavaScriptString(otpResult.Code) + ")");
                    OTPSetted = true;
                    break;

                case "SUBMIT_READY":
                    // Without AutoSubmit, the fields are filled but the form is left unsubmitted.
                    if (webConnection.AutoSubmit)
                    {
                        SubmitAutoFill();
                    }
                    break;
            }

            if (value.Contains("ERROR: "))
            {
                LogManager.LogDebug("Error: " + value);
            }
        }

        private void ResetAutoRefreshTimer()
        {
            // This is the same condition under which the timer is created, so autoRefreshTimer is
            // non-null past this point. Stop then Start restarts the full interval.
            if (!isPrimary || !webConnection.AutomaticRefresh)
            {
                return;
            }

            autoRefreshTimer.Stop();
            autoRefreshTimer.Start();
        }

        /// <summary>
        /// The connection's setting wins unless it is NotSet or the connection is null, in which
        /// case the global option decides. Any value other than True allows auto-fill without a
        /// host check.
        /// </summary>
        private bool IsAutoFillAllowedForCurrentOrigin()
        {
            var enforce = webConnection?.EnforceOriginCheckForAutofill ?? DefaultBoolean.NotSet;

            if (enforce == DefaultBoolean.NotSet)
            {
                enforce = OptionManager.Options.EnforceOriginCheckForAutofill;
            }

            if (enforce != DefaultBoolean.True)
            {
                return true;
            }

            return IsOriginAllowedForAutofill();
        }

        /// <summary>
        /// Allows auto-fill only when the current absolute URL's host matches the host of
        /// WebBrowserUrl or of an EquivalentUrlItems entry, compared in lower case. An exception is
        /// logged and denies.
        /// </summary>
        private bool IsOriginAllowedForAutofill()
        {
            try
            {
                var currentUrl = webView.GetUri();
                if (string.IsNullOrEmpty(currentUrl) || !Uri.TryCreate(currentUrl, UriKind.Absolute, out var currentUri))
                {
                    return false;
                }

                var currentHost = currentUri.Host.ToLowerInvariant();

                if (!string.IsNullOrEmpty(webConnection.WebBrowserUrl)
                    && Uri.TryCreate(webConnection.WebBrowserUrl, UriKind.Absolute, out var defaultUri)
                    && DomainsMatch(currentHost, defaultUri.Host.ToLowerInvariant()))
                {
                    return true;
                }

                if (webConnection.EquivalentUrlItems == null)
                {
                    return false;
                }

                foreach (var equivalentUrlItem in webConnection.EquivalentUrlItems)
                {
                    if (!string.IsNullOrEmpty(equivalentUrlItem.Url)
                        && Uri.TryCreate(equivalentUrlItem.Url, UriKind.Absolute, out var equivalentUri)
                        && DomainsMatch(currentHost, equivalentUri.Host.ToLowerInvariant()))
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception exception)
            {
                LogManager.LogDebug(exception);
                return false;
            }
        }

        /// <summary>
        /// Matches the exact host or a subdomain of it: "login.example.com" matches "example.com",
        /// while "myexample.com" does not, because the suffix includes the dot.
        /// </summary>
        private static bool DomainsMatch(string currentDomain, string allowedDomain)
        {
            if (currentDomain == allowedDomain)
            {
                return true;
            }

            return currentDomain.EndsWith("." + allowedDomain, StringComparison.Ordinal);
        }

        /// <summary>
        /// The JavaScriptEncoder output is wrapped in double quotes, so quotes and backslashes in a
        /// value stay inside the literal; null becomes an empty string.
        /// </summary>
        private static string EncodeJavaScriptString(string value)
        {
            return "\"" + JavaScriptEncoder.Default.Encode(value ?? string.Empty) + "\"";
        }

        private void SendSubmitKeystroke()
        {
            // A one-shot timer (AutoReset false) disposes itself when it fires, so Enter is sent
            // one second later.
            var submitTimer = new System.Timers.Timer(1000) { AutoReset = false };
            submitTimer.Elapsed += (_, _) =>
            {
                submitTimer.Dispose();

                ThreadManager.Invoke(() =>
                {
                    webView.GrabFocus();
                    KeyboardManager.SendKey(Gdk.Key.Return, true, webView);
                    KeyboardManager.SendKey(Gdk.Key.Return, false, webView);

                    // Set on the UI thread, together with the keystroke.
                    alreadySubmitted = true;
                    submittedDate = DateTime.Now;
                }, false, false);
            };
            submitTimer.Start();
        }

        private void SubmitAutoFill()
        {
            // Set first so the load this submit triggers does not clear the submitted state.
            navigationTriggeredByAutofill = true;

            // A SubmitControlId of "[ENTER]", in any letter case, means pressing Enter instead of
            // calling the script's submit(); a null id counts as empty.
            if ((webConnection.SubmitControlId ?? string.Empty).Equals("[ENTER]", StringComparison.OrdinalIgnoreCase))
            {
                SendSubmitKeystroke();
                return;
            }

            webView.ExecuteJavaScript("window.top.autoFill.submit()");
        }

        private void UpdateTitle()
        {
            CurrentTitle = GetDisplayTitle(webView.GetUri());
            TitleChanged?.Invoke(this);
        }
    }
}
