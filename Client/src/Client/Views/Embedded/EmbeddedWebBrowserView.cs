/*
 * Hosts a WebKit browser for a web or ILO connection inside an embedded panel, with a toolbar, a
 * search bar and optional timed page refreshes. Each load event drives the toolbar's progress and
 * address display and, when login fields are configured, injects auto-fill scripts into the page.
 * Those scripts post messages back through the "autoFillListener" channel. The message handler
 * answers them by calling window.top.autoFill functions with the stored user name, password,
 * domain, OTP or custom values, but only while the page host matches the configured site. Setup
 * registers the proxy and the HTTP authentication callback, which affect only loads made after it
 * runs.
 */
using System;
using System.Linq;
using System.Timers;
using Client.Controls;
using Client.Interfaces;
using Client.Managers;
using Client.Views.Controls;
using Client.Views.Controls.WebBrowser;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using GLib;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Newtonsoft.Json;
using Application=Gtk.Application;
using Key=Gdk.Key;
using DateTime = System.DateTime;

namespace Client.Views.Embedded
{
    public class EmbeddedWebBrowserView : BaseEmbeddedView, IWebBrowserToolbarController
    {
        /// <summary>
        /// These limits are checked only by ZoomIn and ZoomOut; Zoom(factor) from the toolbar
        /// rounds the value but does not clamp it.
        /// </summary>
        private const double MAX_SCROLL_FACTOR = 5.0;
        private const double MIN_SCROLL_FACTOR = 0.3;

        private readonly IWebConnection webConnection;
        /// <summary>
        /// Each timer is null when its option is off, which is why Close tests for null. Their
        /// ticks arrive on timer threads rather than the GTK thread.
        /// </summary>
        private readonly System.Timers.Timer autoRefreshTimer;
        private readonly System.Timers.Timer delayedRefreshTimer;

        private readonly WebBrowserSearchBar searchBar;
        private readonly WebBrowserToolbar toolbar;

        private readonly WebView webView;

        /// <summary>
        /// alreadySubmitted is set when the page script reports a submit. alreadyInjected is set
        /// once the scripts are added, and it stops a second injection and a second handler
        /// subscription.
        /// </summary>
        private bool alreadySubmitted;
        private bool alreadyInjected;

        /// <summary>
        /// Time of the last reported submit, read by IsNotSubmittedExpired.
        /// </summary>
        private DateTime? submittedDate;

        private string url;

        public EmbeddedWebBrowserView(ConnectionEngine engine, EmbeddedConnectionResult result) : base(engine, result)
        {
            webConnection = Connection.AsWebConnection();

            webView = new WebView(WebBrowserManager.GetPrivateSessionMode(webConnection)) { Visible = true, Vexpand = true, Hexpand = true };
            webView.OnLoadChanged += LoadChangedHandler;
            webView.AcceptCookies();

            if (webConnection.AutomaticRefresh)
            {
                // The setting is in minutes: 5 gives 300000 ms. The timer repeats, and
                // ResetAutoRefreshTimer restarts its countdown after every finished load.
                autoRefreshTimer = new System.Timers.Timer(webConnection.AutomaticRefreshTime * 60 * 1000);
                autoRefreshTimer.Elapsed += AutoRefreshTimer_Tick;
                autoRefreshTimer.Start();
            }

            if (webConnection.DelayedRefreshTime > 0)
            {
                // The setting is in seconds: 10 gives 10000 ms. DelayedRefreshTimer_Tick stops it,
                // so it fires once.
                delayedRefreshTimer = new System.Timers.Timer(webConnection.DelayedRefreshTime * 1000);
                delayedRefreshTimer.Elapsed += DelayedRefreshTimer_Tick;
                delayedRefreshTimer.Start();
            }

            Box vbox = new Box(Orientation.Vertical, 0) { Visible = true };

            // The toolbar calls back into this view through Controller for navigation, zoom and
            // find. It shows a favicon only when ShowFavicon is set.
            toolbar = new WebBrowserToolbar { Controller = this, Visible = webConnection.ShowToolbar, CurrentConnection = Connection, Favicon = webConnection.ShowFavicon ? Connection.GetSmallImage(Engine) : null };
            searchBar = new WebBrowserSearchBar(webView);

            vbox.Add(toolbar);
            vbox.Add(webView);
            vbox.Add(searchBar);

            var _ = new GLib.Settings("org.gnome.system.proxy");

            Add(vbox);

            ShowAll();

            // The view must receive scroll events so that OnMouseScroll can turn Ctrl+wheel into
            // zoom.
            webView.Events |= EventMask.ScrollMask | EventMask.SmoothScrollMask;

            KeyPressEvent += OnButtonPress;
            webView.ScrollEvent += OnMouseScroll;
        }

        public bool CanFind => true;

        public bool CanGoBack => webView?.CanGoBack ?? false;

        public bool CanGoForward => webView?.CanGoForward ?? false;

        public bool SupportAutoFillLogin => webConnection?.CanAutoFill ?? false;

        public bool SupportTypingMacro => !string.IsNullOrEmpty(Connection?.Events.AfterConnectionTypingMacro);

        /// <summary>
        /// Auto-fill is held back for 60 seconds after a submit. For a submit at 10:00:00, a load
        /// finishing at 10:00:30 gives false, and one finishing at 10:01:05 gives true.
        /// </summary>
        private bool IsNotSubmittedExpired => !submittedDate.HasValue || (DateTime.Now - submittedDate.GetValueOrDefault()).TotalSeconds > 60;

        /// <summary>
        /// True when no OTP control is configured (see Setup) or once a code has been sent;
        /// LoadChangedHandler checks it to decide whether fill must run again.
        /// </summary>
        private bool OTPSetted { get; set; }

        /// <summary>
        /// The setter keeps the home address and the toolbar text in step. Committed loads later
        /// change only toolbar.Url, so NavigateHome still returns to this value.
        /// </summary>
        private string Url
        {
            get => url;
            set => url = toolbar.Url = value;
        }

        /// <summary>
        /// Unsubscribing and disposing the timers here keeps them from queuing refreshes once the
        /// view is closed.
        /// </summary>
        public override void Close()
        {
            base.Close();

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
        }

        public override bool Connect()
        {
            // ILO connections open their ILO URL; every other type opens WebBrowserUrl.
            webView.Open(Connection.ConnectionType == ConnectionType.ILO ? Connection.ILO.Url : Connection.AsWebConnection().WebBrowserUrl);
            return true;
        }

        /// <summary>
        /// Each INPUT record's scan code is cast straight to a GDK key, and a record without the
        /// key-up flag counts as a press. A record with scan code 0 and virtual key 13 (Enter) is
        /// sent as Return.
        /// </summary>
        public override void DispatchInput(INPUT[] inputs)
        {
            foreach (var input in inputs)
            {
                var tmpInput = input;
                var isDown = (tmpInput.Data.Keyboard.Flags & KeyEventFlags.KEYEVENTF_KEYUP) == 0;
                var key = (Key)tmpInput.Data.Keyboard.Scan;
                
                if (key == 0 && tmpInput.Data.Keyboard.Vk == 13)
                {
                    KeyboardManager.SendKey(Key.Return, isDown, webView);
                }
                else
                {
                    KeyboardManager.SendKey(key, isDown, webView);
                }
            }
        }

        public void ExecuteTypingMacro()
        {
            if (Connection == null || !SupportTypingMacro)
            {
                return;
            }

            EventManager.ExecuteTypingMacro(Connection);
        }

        public void FillAutoLogin(bool alreadySubmitedValue, out bool submited)
        {
            // The out value reports the submit state as it was before this call. The early return
            // needs scripts injected, a submit already seen, and a caller passing true.
            // LoadChangedHandler passes alreadySubmitted && OTPSetted, so once a submit has
            // happened and the OTP is done, a later load does nothing.
            submited = this.alreadySubmitted;
            if ((this.alreadyInjected && this.alreadySubmitted) & alreadySubmitedValue)
            {
                return;
            }

            WebBrowserManager.FillAutoLogin(Engine, webView, webConnection, Connection, alreadySubmitedValue);
        }

        public void Find()
        {
            if (!CanFind)
            {
                return;
            }
            searchBar.Visible = true;
        }

        public void GoBack()
        {
            webView.GoBack();
        }

        public void GoForward()
        {
            webView.GoForward();
        }

        public void Navigate()
        {
            webView.Open(toolbar.Url);
        }

        public void NavigateHome()
        {
            webView.Open(url);
        }

        public void RefreshPage()
        {
            webView.ReloadPage(false);
        }

        public override bool Setup(ConnectionEngine engine, Connection connection, OpenConnectionMode mode)
        {
            // The home address comes from WebBrowserUrl even for ILO connections, whereas Connect
            // opens ILO.Url for them.
            Url = this.webConnection.WebBrowserUrl;

            WebBrowserManager.SetProxy(webView, connection);

            // The callback is attached only when the mode is Basic and both the user name and the
            // password are non-empty.
            if (webConnection != null && !string.IsNullOrEmpty(webConnection.WebBrowserUserName) && !string.IsNullOrEmpty(webConnection.WebBrowserPassword) && webConnection.AuthenticationMode == WebBrowserAuthenticationMode.Basic)
            {
                webView.OnAuthenticateHandler += (manager, request, userData) =>
                {
                    var authenticationScheme = WebView.GetAuthenticationScheme(request);

                    // Returning false leaves any other scheme to WebKit's default handling.
                    if (authenticationScheme != WebView.WebKitAuthenticationScheme.WEBKIT_AUTHENTICATION_SCHEME_HTTP_BASIC && authenticationScheme != WebView.WebKitAuthenticationScheme.WEBKIT_AUTHENTICATION_SCHEME_HTTP_DIGEST)
                    {
                        return false;
                    }

                    // A retry means the stored pair was rejected. The error is shown, and true is
                    // returned without answering, so the same credentials are not offered again.
                    if (WebView.RequestIsRetry(request))
                    {
                        UIManager.ShowErrorMessage(MsgResources.InvalidAuthentication);
                        return true;
                    }

                    // With no persistence, WebKit does not keep the credentials after this
                    // request.
                    var credentials = WebView.CreateWebKitCredential(webConnection.WebBrowserUserName, webConnection.WebBrowserPassword, WebView.WebKitCredentialPersistence.WEBKIT_CREDENTIAL_PERSISTENCE_NONE);
                    WebView.AuthenticateRequest(request, credentials);

                    return true;
                };
            }

            // A null or empty OTP control id means there is nothing to fill, so this starts true;
            // otherwise it stays false until OTP_FOUND is handled.
            OTPSetted = webConnection.OTPControlId is not { Length: > 0 };

            return true;
        }

        public void Stop()
        {
            webView.StopLoading();
            toolbar.StopProgressRoller();
        }

        public void Zoom(double factor)
        {
            // Rounding to one decimal keeps later 0.1 steps on round values; 1.25 becomes 1.2
            // under the default midpoint-to-even rule.
            webView.ZoomLevel = double.Round(factor, 1);
        }

        protected override bool OnConnectCompleted()
        {
            toolbar.Show();
            return base.OnConnectCompleted();
        }

        /// <summary>
        /// The configured site, its subdomains and the entry's equivalent URLs count as the site.
        /// </summary>
        private bool IsOnConfiguredSite()
        {
            var configured = Connection.ConnectionType == ConnectionType.ILO ? Connection.ILO.Url : webConnection.WebBrowserUrl;
            var equivalents = webConnection switch
            {
                ILOConnection ilo => ilo.EquivalentUrlItems,
                IDracConnection iDrac => iDrac.EquivalentUrlItems,
                WebConnection web => web.EquivalentUrlItems,
                _ => null,
            };

            // A page URI that does not parse as absolute never matches.
            if (!Uri.TryCreate(webView.GetUri(), UriKind.Absolute, out var current))
            {
                return false;
            }

            return new[] { configured }.Concat((equivalents ?? Array.Empty<EquivalentUrlItem>()).Select(item => item.Url)).Any(url =>
                !string.IsNullOrEmpty(url)
                && (Uri.TryCreate(url, UriKind.Absolute, out var expected) || Uri.TryCreate("http://" + url, UriKind.Absolute, out expected))
                && (string.Equals(expected.Host, current.Host, StringComparison.OrdinalIgnoreCase) || current.Host.EndsWith("." + expected.Host, StringComparison.OrdinalIgnoreCase)));
        }

        private static string ToJavaScriptString(string value)
        {
            // JsonConvert.ToString yields a quoted, escaped JavaScript string literal, so quotes
            // and backslashes in a value stay as text inside the generated call; null becomes "".
            return JsonConvert.ToString(value ?? string.Empty);
        }

        private void AutoRefreshTimer_Tick(object sender, EventArgs args)
        {
            // The reload is passed through ThreadManager.Invoke instead of being called from the
            // timer thread.
            ThreadManager.Invoke(RefreshPage);
        }

        private void DelayedRefreshTimer_Tick(object sender, EventArgs args)
        {
            // Stopping before the refresh makes this a single reload DelayedRefreshTime seconds
            // after construction.
            delayedRefreshTimer.Stop();
            ThreadManager.Invoke(RefreshPage);
        }

        private void InjectAutoLoginScript(bool reset = false)
        {
            if (alreadyInjected)
            {
                return;
            }

            // The handler is subscribed before the listener is registered, so messages from the
            // scripts added below reach OnWebViewAutoFillMessageReceived.
            webView.OnScriptMessageReceivedHandler += OnWebViewAutoFillMessageReceived;

            void InjectScript()
            {
                webView.RegisterScriptMessageHandler("autoFillListener");
                // The fill script goes into the top frame only, while the field finder runs in all
                // frames. Both run at document start on each later load, which is why the replies
                // call window.top.autoFill.
                webView.AddScript(WebBrowserManager.PrepareAutoFillScript(Engine, this.webConnection, Connection), WebView.WebKitUserContentInjectedFrames.WEBKIT_USER_CONTENT_INJECT_TOP_FRAME, WebView.WebKitUserScriptInjectionTime.WEBKIT_USER_SCRIPT_INJECT_AT_DOCUMENT_START, null, null);
                webView.AddScript(WebBrowserManager.FieldFinderScript, WebView.WebKitUserContentInjectedFrames.WEBKIT_USER_CONTENT_INJECT_ALL_FRAMES, WebView.WebKitUserScriptInjectionTime.WEBKIT_USER_SCRIPT_INJECT_AT_DOCUMENT_START, null, null);
                alreadyInjected = true;
            }
            
            InjectScript();
        }

        private bool LoadChangedHandler(IntPtr webview, WebView.WebKitLoadEvent loadEvent, IntPtr userData)
        {
            switch (loadEvent)
            {
                case WebView.WebKitLoadEvent.WEBKIT_LOAD_STARTED:
                    toolbar.StartProgressRoller();

                    // Injection is requested when custom fields exist and nothing is injected yet,
                    // or when any login control id is set. InjectAutoLoginScript returns at once
                    // if injection already happened.
                    if (!alreadyInjected && webConnection.CustomAutoFillHtmlItems.Length > 0 ||
                        (!string.IsNullOrEmpty(webConnection.UserNameControlId) ||
                         !string.IsNullOrEmpty(webConnection.PasswordControlId) ||
                         !string.IsNullOrEmpty(webConnection.DomainControlId) ||
                         !string.IsNullOrEmpty(webConnection.OTPControlId)))
                    {
                        InjectAutoLoginScript();
                    }

                    break;
                case WebView.WebKitLoadEvent.WEBKIT_LOAD_COMMITED:
                    // At commit the toolbar shows the URI actually loaded, redirects included,
                    // without changing the home address.
                    toolbar.Url = webView.GetUri();
                    break;
                case WebView.WebKitLoadEvent.WEBKIT_LOAD_FINISHED:
                    // When auto-fill is on and no recent submit exists, fill runs. Otherwise, if
                    // an OTP is still due and scripts are in place, fill runs with false so its
                    // early return cannot skip it.
                    if (webConnection?.AutoFillLogin == true && IsNotSubmittedExpired)
                    {
                        FillAutoLogin(this.alreadySubmitted && this.OTPSetted, out _);
                    }
                    else if (!OTPSetted && alreadyInjected)
                    {
                        FillAutoLogin(false, out _);
                    }

                    // Restarting here means an auto refresh comes a full interval after the last
                    // finished load, not on a fixed clock.
                    ResetAutoRefreshTimer();
                    toolbar.StopProgressRoller();
                    toolbar.SetControlStates();
                    break;
            }

            return true;
        }

        private void OnButtonPress(object sender, KeyPressEventArgs args)
        {
            // Ctrl+F opens the search bar, Ctrl+= or keypad + zooms in, and Ctrl+- or keypad -
            // zooms out; every other key is left alone.
            if (((int)args.Event.State & (int)ModifierType.ControlMask) != 0)
            {
                switch (args.Event.Key)
                {
                    case Key.f:
                    case Key.F:
                        Find();
                        break;
                    case Key.equal:
                    case Key.KP_Add:
                        ZoomIn();
                        break;
                    case Key.minus:
                    case Key.KP_Subtract:
                        ZoomOut();
                        break;
                }
            }
        }

        /// <summary>
        /// Running before the default handlers lets RetVal = true keep the page from scrolling when
        /// Ctrl+wheel zooms.
        /// </summary>
        [ConnectBefore]
        private void OnMouseScroll(object sender, ScrollEventArgs args)
        {
            if (((int)args.Event.State & (int)ModifierType.ControlMask) == 0)
            {
                return;
            }

            args.RetVal = true;

            // A smooth scroll with DeltaY 0, as in a purely horizontal scroll, matches neither
            // branch, so RetVal is reset and the event goes on.
            if (args.Event.Direction == ScrollDirection.Up || ( args.Event.Direction == ScrollDirection.Smooth && args.Event.DeltaY < 0))
            {
                ZoomIn();
            }
            else if (args.Event.Direction == ScrollDirection.Down || ( args.Event.Direction == ScrollDirection.Smooth && args.Event.DeltaY > 0))
            {
                ZoomOut();
            }
            else
            {
                args.RetVal = false;
            }
        }

        /// <summary>
        /// Messages are ignored when they are empty or when the current host is not the configured
        /// site, so stored values are written only into pages whose host matches.
        /// </summary>
        private void OnWebViewAutoFillMessageReceived(IntPtr manager, IntPtr result)
        {
            var completionString = WebView.GetJavascriptResultMessage(result);

            if (string.IsNullOrEmpty(completionString))
            {
                return;
            }

            if (!IsOnConfiguredSite())
            {
                return;
            }

            switch (completionString)
            {
                case "SUBMITED":
                {
                    alreadySubmitted = true;
                    submittedDate = DateTime.Now;
                    break;
                }
                default:
                {
                    // The expected form is CUSTOM_FIELD_<index>_<status>. For example,
                    // "CUSTOM_FIELD_2_FOUND" splits into CUSTOM, FIELD, 2 and FOUND, which calls
                    // setCustomField2 with item 2's value. Any status other than FOUND is ignored.
                    if (completionString.StartsWith("CUSTOM_FIELD"))
                    {
                        var str = completionString.Split("_", StringSplitOptions.None);
                        var index = int.Parse(str[2]);
                        var value = webConnection.CustomAutoFillHtmlItems[index].Value;

                        if (str[3] == "FOUND")
                        {
                            webView.ExecuteJavaScript($"window.top.autoFill.setCustomField{index}({ToJavaScriptString(value)})");
                        }
                    }

                    break;
                }
            }

            // This switch runs regardless of the first: each *_FOUND message is answered with the
            // stored value for that field.
            switch (completionString)
            {
                case "USERNAME_FOUND":
                    webView.ExecuteJavaScript("window.top.autoFill.setUsername(" + ToJavaScriptString(webConnection.WebBrowserUserName) + ")");
                    break;
                case "PASSWORD_FOUND":
                    webView.ExecuteJavaScript("window.top.autoFill.setPassword(" + ToJavaScriptString(webConnection.WebBrowserPassword) + ")");
                    break;
                case "DOMAIN_FOUND":
                    webView.ExecuteJavaScript("window.top.autoFill.setDomain(" + ToJavaScriptString(webConnection.WebBrowserDomain) + ")");
                    break;
                case "OTP_FOUND":
                    // The code is generated when the field is found, and OTPSetted then stops
                    // later loads from re-running fill for the OTP.
                    var otpResult = OtpHelper.Generate(Engine, Connection, true, true);
                    webView.ExecuteJavaScript("window.top.autoFill.setOTP(" + ToJavaScriptString(otpResult.Code) + ")");
                    OTPSetted = true;
                    break;
                case "SUBMIT_READY":
                    // Without AutoSubmit, the filled form waits for the user to submit it.
                    if (webConnection.AutoSubmit)
                    {
                        webView.ExecuteJavaScript("window.top.autoFill.submit()");
                    }
                    break;
            }

            // Script errors are only written to the console.
            if (completionString.Contains("ERROR: "))
            {
                Console.WriteLine("Error: " + completionString);
            }
        }

        private void ResetAutoRefreshTimer()
        {
            // The timer is null when AutomaticRefresh is off, so this guard also prevents a null
            // access.
            if (!webConnection.AutomaticRefresh)
            {
                return;
            }

            // Stop followed by Start begins a fresh full interval.
            autoRefreshTimer.Stop();
            autoRefreshTimer.Start();
        }

        private void ZoomIn()
        {
            // The limit is tested before adding, so 4.9 steps to 5.0 and stops there. The toolbar
            // is then updated to show the new level.
            if (webView.ZoomLevel >= MAX_SCROLL_FACTOR)
            {
                return;
            }

            webView.ZoomLevel = double.Round(webView.ZoomLevel + 0.1, 1);
            toolbar.Zoom = webView.ZoomLevel;
        }

        private void ZoomOut()
        {
            // Mirrors ZoomIn: 0.4 steps to 0.3, then further presses are ignored.
            if (webView.ZoomLevel <= MIN_SCROLL_FACTOR)
            {
                return;
            }

            webView.ZoomLevel = Math.Round(webView.ZoomLevel - 0.1, 1);
            toolbar.Zoom = webView.ZoomLevel;
        }
    }
}
