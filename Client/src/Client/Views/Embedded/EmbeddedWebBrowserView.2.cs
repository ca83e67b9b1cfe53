/*
 * Hosts a WebView with a toolbar and a search bar, and acts as the toolbar's controller. The
 * constructor builds the widgets and, depending on the web connection settings, up to three
 * timers: a repeating automatic refresh in minutes, a one-shot delayed refresh in seconds, and an
 * autofill delay. Load events from the WebView update the toolbar's progress and URL, trigger
 * login autofill and restart the automatic refresh. Setup installs an HTTP basic or digest
 * credential handler for manual authentication. Timer ticks run off the UI thread, so their work
 * goes through ThreadManager.Invoke. Ctrl with keys or the mouse wheel zooms in 0.1 steps.
 */
using Client.Controls;
using Client.Enums;
using Client.Interfaces;
using Client.Managers;
using Client.Views.Controls.WebBrowser;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using System;
using Timer = System.Timers.Timer;
using static Client.Controls.WebView;
using static Daldevel.RemoteDesktopManager.Business.WebBrowserManager;
using Task = System.Threading.Tasks.Task;

namespace Client.Views.Embedded
{
    public class EmbeddedWebBrowserView : BaseEmbeddedView, IWebBrowserToolbarController
    {
        /// <summary>
        /// Zoom limits used by ZoomIn and ZoomOut.
        /// </summary>
        private const double MAX_SCROLL_FACTOR = 5.0;
        private const double MIN_SCROLL_FACTOR = 0.3;
        private readonly Timer autoRefreshTimer;
        private readonly Timer delayedRefreshTimer;
        private readonly Timer autoFillTimer;

        // Credentials
        private readonly IWebConnection webConnection;

        // GTK
        private readonly WebView webView;
        private readonly WebBrowserSearchBar searchBar;
        private readonly WebBrowserToolbar toolbar;
        /// <summary>
        /// alreadySubmitted is passed back into FillAutoLogin; submittedDate is the time of the
        /// last submission and is read by IsNotSubmittedExpired.
        /// </summary>
        private bool alreadySubmitted;
        private DateTime? submittedDate;
        private string url;

        public EmbeddedWebBrowserView(EmbeddedConnectionResult result) : base(result)
        {
            webConnection = Connection.AsWebConnection();

            webView = new WebView(GetPrivateSessionMode(webConnection))
            {
                Visible = true,
                Vexpand = true,
                Hexpand = true
            };
            webView.OnLoadChanged += LoadChangedHandler;
            webView.AcceptCookies();

            if (webConnection.AutomaticRefresh)
            {
                // The setting is in minutes: a value of 5 gives 300000 ms, and the timer repeats.
                autoRefreshTimer = new Timer(webConnection.AutomaticRefreshTime * 60 * 1000);
                autoRefreshTimer.Elapsed += AutoRefreshTimer_Tick;
                autoRefreshTimer.Start();
            }

            if (webConnection.DelayedRefreshTime > 0)
            {
                // The setting is in seconds; the tick handler stops the timer, so the refresh
                // happens once.
                delayedRefreshTimer = new Timer(webConnection.DelayedRefreshTime * 1000);
                delayedRefreshTimer.Elapsed += DelayedRefreshTimer_Tick;
                delayedRefreshTimer.Start();
            }

            if (webConnection.EnableAutoFillDelay)
            {
                // No interval yet; each finished load sets it from AutoFillDelay before starting.
                autoFillTimer = new Timer();
                autoFillTimer.Elapsed += AutoFillTimer_Tick;
            }

            var vbox = new Box(Orientation.Vertical, 0) { Visible = true };

            toolbar = new WebBrowserToolbar
            {
                Controller = this,
                Visible = webConnection.ShowToolbar,
                CurrentConnection = Connection,
                Favicon = webConnection.ShowFavicon
                    ? Connection.GetSmallImage()
                    : null
            };

            searchBar = new WebBrowserSearchBar(webView);

            vbox.Add(toolbar);
            vbox.Add(webView);
            vbox.Add(searchBar);

            GLib.Settings proxyGeneralSettings = new GLib.Settings("org.gnome.system.proxy");

            Add(vbox);
            ShowAll();

            // Scroll events must be enabled for Ctrl+wheel to reach OnMouseScroll.
            webView.Events |= EventMask.ScrollMask | EventMask.SmoothScrollMask;

            this.KeyPressEvent += OnButtonPress;
            webView.ScrollEvent += OnMouseScroll;

        }

        public bool CanFind => true;

        public bool CanGoBack => webView?.CanGoBack ?? false;

        public bool CanGoForward => webView?.CanGoForward ?? false;

        public bool SupportAutoFillLogin => webConnection?.CanAutoFill ?? false;

        public bool SupportTypingMacro => !string.IsNullOrEmpty(Connection?.Events.AfterConnectionTypingMacro);

        private string Url
        {
            get => url;
            set
            {
                url = value;
                toolbar.Url = value;
            }
        }

        /// <summary>
        /// True if nothing was submitted yet or the last submission was under 60 seconds ago; for
        /// example, 30 s ago gives true and 90 s ago gives false, which disables autofill.
        /// </summary>
        private bool IsNotSubmittedExpired
        {
            get
            {
                if (!submittedDate.HasValue) return true;
                return (DateTime.Now - submittedDate.Value).TotalSeconds < 60;
            }
        }

        public override bool Setup(Daldevel.RemoteDesktopManager.Business.Connection connection, OpenConnectionMode mode)
        {
            // The setter also pushes the URL to the toolbar; the stored value is the home page for
            // NavigateHome.
            Url = webConnection.WebBrowserUrl;
            webView.SetProxy(connection);

            // Installed only when a user name and password are both set and the mode is Manual.
            if (webConnection != null && !string.IsNullOrEmpty(webConnection.WebBrowserUserName)
                                      && !string.IsNullOrEmpty(webConnection.WebBrowserPassword)
                                      && webConnection.AuthenticationMode ==
                                      WebBrowserAuthenticationMode.Manual)
            {
                webView.OnAuthenticateHandler += (webview, request, userData) =>
                {
                    var mode = WebView.GetAuthenticationScheme(request);

                    // Other schemes return false without supplying credentials.
                    if (mode != WebKitAuthenticationScheme.WEBKIT_AUTHENTICATION_SCHEME_HTTP_BASIC &&
                        mode != WebKitAuthenticationScheme.WEBKIT_AUTHENTICATION_SCHEME_HTTP_DIGEST)
                    {
                        return false;
                    }

                    // A retry means the stored credentials were rejected, so an error is shown and
                    // they are not sent again.
                    if (RequestIsRetry(request))
                    {
                        UIManager.ShowErrorMessage(MsgResources.InvalidAuthentication);
                        return true;
                    }

                    // Persistence NONE keeps WebKit from storing the credential.
                    var credential = CreateWebKitCredential(webConnection.WebBrowserUserName, webConnection.WebBrowserPassword, WebKitCredentialPersistence.WEBKIT_CREDENTIAL_PERSISTENCE_NONE);

                    AuthenticateRequest(request, credential);

                    return true;
                };
            }

            return true;
        }

        public override bool Connect()
        {
            webView.Open(Connection.AsWebConnection().WebBrowserUrl);
            return true;
        }

        protected override bool OnConnectCompleted()
        {
            toolbar.Show();
            return base.OnConnectCompleted();
        }

        public override void DispatchInput(INPUT[] inputs)
        {
            foreach (var input in inputs)
            {
                var isKeyUp = (uint)(input.Data.Keyboard.Flags & KeyboardFlag.KeyUp) == 0;
                uint scancode = input.Data.Keyboard.Scan;

                // A zero scan code with VK_RETURN is sent as GDK Return; every other input casts
                // its scan code directly to a Key.
                if (scancode == 0 && input.Data.Keyboard.KeyCode == WinUtilities.VK_RETURN)
                {
                    KeyboardManager.SendKey(Key.Return, isKeyUp, webView);
                }
                else
                {
                    KeyboardManager.SendKey((Key)scancode, isKeyUp, webView);
                }
            }
        }

        public override void Close()
        {
            base.Close();
            // Each timer exists only when its setting was enabled in the constructor.
            if (autoFillTimer != null)
            {
                autoFillTimer.Elapsed -= AutoFillTimer_Tick;
                autoFillTimer.Dispose();
            }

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

        private void AutoRefreshTimer_Tick(object sender, EventArgs args)
            => ThreadManager.Invoke(RefreshPage);

        private void DelayedRefreshTimer_Tick(object sender, EventArgs args)
        {
            // Stopped first so the delayed refresh fires only once.
            delayedRefreshTimer.Stop();
            ThreadManager.Invoke(RefreshPage);
        }

        private void AutoFillTimer_Tick(object sender, EventArgs args)
        {
            try
            {
                autoFillTimer.Stop();
                // Exceptions from the tick are only logged at debug level.
                ThreadManager.Invoke(() => FillAutoLogin(alreadySubmitted, out _));
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }
        }

        private bool LoadChangedHandler(nint webview, WebKitLoadEvent loadEvent, nint userData)
        {
            switch (loadEvent)
            {
                case WebKitLoadEvent.WEBKIT_LOAD_STARTED:
                    toolbar.StartProgressRoller();
                    break;
                case WebKitLoadEvent.WEBKIT_LOAD_COMMITED:
                    toolbar.Url = webView.GetUri();
                    break;
                case WebKitLoadEvent.WEBKIT_LOAD_FINISHED:
                    // Autofill runs only while IsNotSubmittedExpired holds, either after the
                    // configured delay or right away.
                    if (webConnection != null && webConnection.AutoFillLogin && IsNotSubmittedExpired)
                    {
                        if (webConnection.EnableAutoFillDelay)
                        {
                            autoFillTimer.Interval = webConnection.AutoFillDelay;
                            autoFillTimer.Start();
                        }
                        else
                        {
                            FillAutoLogin(alreadySubmitted, out _);
                        }
                    }

                    // Restarting the timer makes the automatic refresh count from the last
                    // completed load.
                    ResetAutoRefreshTimer();
                    toolbar.StopProgressRoller();
                    toolbar.SetControlStates();
                    break;
            }

            return true;
        }

        private void ResetAutoRefreshTimer()
        {

            // Guards the calls below, since autoRefreshTimer is null when automatic refresh is
            // off.
            if (!webConnection.AutomaticRefresh)
            {
                return;
            }

            autoRefreshTimer.Stop();
            autoRefreshTimer.Start();
        }


        public void ExecuteTypingMacro()
        {
            if (Connection == null || !SupportTypingMacro) return;
            EventManager.ExecuteTypingMacro(Connection);
        }

        public void FillAutoLogin(bool alreadySubmitedValue, out bool submited)
        {
            WebBrowserManager.FillAutoLogin(webView, webConnection, Connection, alreadySubmitedValue, out submited);

            // The flags change only on an actual submission, which starts the 60-second window.
            if (submited)
            {
                alreadySubmitted = true;
                submittedDate = DateTime.Now;
            }
        }

        public void Find()
        {
            if (!CanFind) return;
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
            // Opens whatever the toolbar currently shows, while NavigateHome uses the stored
            // connection URL.
            webView.Open(toolbar.Url);
        }

        public void NavigateHome()
        {
            webView.Open(url);
        }

        public void RefreshPage()
        {
            webView.ReloadPage();
        }

        public void Stop()
        {
            webView.StopLoading();
            toolbar.StopProgressRoller();
        }

        public void Zoom(double factor)
        {
            // Rounded to one decimal, so 1.27 becomes 1.3; this value is not clamped to the zoom
            // limits.
            webView.ZoomLevel = Math.Round(factor, 1);
        }


        #region Shortcuts
        private void ZoomIn()
        {
            // The check comes before the step, and rounding keeps levels on 0.1 steps, so zoom
            // stops at 5.0; the toolbar is told the new level.
            if (webView.ZoomLevel >= MAX_SCROLL_FACTOR) return;
            webView.ZoomLevel = Math.Round(webView.ZoomLevel + 0.1, 1);
            toolbar.Zoom = webView.ZoomLevel;
        }

        private void ZoomOut()
        {
            if (webView.ZoomLevel <= MIN_SCROLL_FACTOR) return;
            webView.ZoomLevel = Math.Round(webView.ZoomLevel - 0.1, 1);
            toolbar.Zoom = webView.ZoomLevel;
        }

        private void OnButtonPress(object o, KeyPressEventArgs args)
        {
            // Only Ctrl combinations count: F or f opens search, = or keypad + zooms in, and - or
            // keypad - zooms out.
            if(((ModifierType)args.Event.State & ModifierType.ControlMask) == 0) return;

            switch (args.Event.Key)
            {
                case Key.F:
                case Key.f:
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


        /// <summary>
        /// ConnectBefore runs this before the WebView's own scroll handling, and RetVal true
        /// consumes the event so the page does not scroll while zooming.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnMouseScroll(object sender, ScrollEventArgs args)
        {
            if(((ModifierType)args.Event.State & ModifierType.ControlMask) == 0) return;
            
            args.RetVal = true;

            // For smooth scrolling the sign of DeltaY picks the direction; a zero delta or a
            // sideways scroll sets RetVal back to false so the event passes on.
            if (args.Event.Direction == ScrollDirection.Up || 
                (args.Event.Direction == ScrollDirection.Smooth && args.Event.DeltaY < 0))
            {
                ZoomIn();
            }
            else if (args.Event.Direction == ScrollDirection.Down ||
                     (args.Event.Direction == ScrollDirection.Smooth && args.Event.DeltaY > 0))
            {
                ZoomOut();
            }
            else
            {
                args.RetVal = false;
            }
        }

        #endregion
    }
}
