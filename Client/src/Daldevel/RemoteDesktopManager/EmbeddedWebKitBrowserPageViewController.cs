/*
 * Hosts a WKWebView inside an embedded connection tab and builds its WKWebViewConfiguration in
 * AwakeFromNib from the connection's private-session, proxy and auth-URL settings before loading
 * the starting URL. Toolbar actions (back, forward, navigate, reload) go to the web view and
 * restart the auto-refresh timer. The nested NavigationDelegate routes URL schemes, answers
 * authentication challenges, receives downloads and shows error pages. After each finished or
 * failed navigation it updates the KVO-exported properties and restarts webBrowserTimer. That
 * timer's tick runs on the UI thread, syncs the title, URL and favicon, and may start login
 * auto-fill either at once or through autoFillTimer. Release tears down the web view, the timers
 * and the view callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Timers;
using AppKit;
using CoreFoundation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using WebKit;
using ObjCRuntime;
using System.Text;
using System.Windows.Forms;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Frames.Embedded;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using static Daldevel.RemoteDesktopManager.Kernel;
using Network;
using Task = System.Threading.Tasks.Task;
using Timer = System.Timers.Timer;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registers the class with the Objective-C runtime under this name, so the nib that names this
    /// controller can bind to it, its outlets and its exported properties.
    /// </summary>
    [Register("EmbeddedWebKitBrowserPageViewController")]
    public class EmbeddedWebKitBrowserPageViewController : EmbeddedWebBrowserPageViewController, IWebBrowserToolbarController, IWebMRecordingViewController
    {
        /// <summary>
        /// Index 3 in zoomLevels holds 1.0, so the default is 100% page zoom. CanResetPageZoom
        /// compares against this index, not against the zoom value.
        /// </summary>
        private const int DEFAULT_ZOOM_LEVEL_INDEX = 3;

        /// <summary>
        /// Backing fields for the KVO-exported CanGoBack and CanGoForward properties, which
        /// UpdateStates writes after each navigation.
        /// </summary>
        private bool canGoBack;
        private bool canGoForward;
        /// <summary>
        /// Set when an auto-fill starts and cleared by that fill's continuation, so timer ticks
        /// that arrive while a fill is running do not start a second one.
        /// </summary>
        private bool isAutoFilling = false;

        /// <summary>
        /// One-shot timer that delays auto-fill when EnableAutoFillDelay is on. The tick restarts
        /// it on each qualifying pass, so only the last restart within the delay fires.
        /// </summary>
        private readonly Timer autoFillTimer = new();
        /// <summary>
        /// One-shot timer that reloads the page. It is wired and started only when automatic
        /// refresh is enabled with a positive time, and each navigation restarts it.
        /// </summary>
        private readonly Timer autoRefreshTimer = new();
        private readonly WebBrowserToolBar freWebBrowserToolBar = new WebBrowserToolBar();
        /// <summary>
        /// One-shot 500 ms timer that is not started here. UpdateStates restarts it after every
        /// finished or failed navigation, so the page-state sync in webBrowserTimer_Tick runs half
        /// a second after the page settles.
        /// </summary>
        private readonly Timer webBrowserTimer = new(500);

        /// <summary>
        /// Fixed zoom steps, indexed 0 to 10. Zooming moves the index one step at a time, so
        /// reaching 2.0 from the default takes five ZoomPageIn calls.
        /// </summary>
        private readonly nfloat[] zoomLevels = { 0.5f, 0.75f, 0.85f, 1.0f, 1.15f, 1.25f, 1.5f, 1.75f, 2.0f, 2.5f, 3.0f };

        /// <summary>
        /// Current position in zoomLevels. The zoom predicates and handlers read and move this
        /// value, and it is never set from the web view's own zoom.
        /// </summary>
        private int currentZoomLevelIndex = DEFAULT_ZOOM_LEVEL_INDEX;

        /// <summary>
        /// Cache for the lazily created ManagedWebBrowser wrapper.
        /// </summary>
        private ManagedWebView managedWebBrowser = null;

        // Store proxy configuration for diagnostics
        private string proxyHost;
        /// <summary>
        /// TryParseProxy writes proxyHost, proxyPort and proxyType together through out parameters.
        /// ConfigureProxy does nothing while proxyHost is empty, and the provisional-failure error
        /// page lists the proxy only when proxyHost is set.
        /// </summary>
        private int proxyPort;
        private RDMUrlProtocolRegistrar.ProxyType proxyType;

        /// <summary>
        /// Runs before the nib is loaded, so it only stores state and wires timers. The web view
        /// itself is created later, in AwakeFromNib.
        /// </summary>
        public EmbeddedWebKitBrowserPageViewController(ConnectionEngine engine, string url,
            EmbeddedWebBrowserPagerViewController freEmbeddedWebBrowserPager, Core.Graphics.ImageList imlFavicon, Connection connection, IWebConnection webConnection)
            : base(engine, "EmbeddedWebKitBrowserPageView")
        {
            // Lets the toolbar call back into this controller for navigation.
            freWebBrowserToolBar.Controller = this;
            // Sets both the base Url and the toolbar text to the starting address.
            SetupUrl(url);

            FreEmbeddedWebBrowserPager = freEmbeddedWebBrowserPager;
            ImageList = imlFavicon;
            // Uses the last entry of the favicon list. webBrowserTimer_Tick later replaces that
            // entry with the page's favicon.
            ImageIndex = imlFavicon.Images.Count - 1;
            WebConnection = webConnection;
            Connection = connection;


            ConnectionResult = freEmbeddedWebBrowserPager.ConnectionResult;
            EmbeddedContainer = freEmbeddedWebBrowserPager.EmbeddedContainer;

            autoFillTimer.AutoReset = false;
            // The delay has a floor of 100 ms. For example, AutoFillDelay 30 gives 100 ms, and
            // 2000 gives 2000 ms.
            autoFillTimer.Interval = WebConnection.AutoFillDelay < 100 ? 100 : WebConnection.AutoFillDelay;
            autoFillTimer.Elapsed += AutoFillTimer_Elapsed;

            // With a zero or negative time the timer is never wired, and ResetAutoRefreshTimer
            // returns early for the same condition.
            if (WebConnection.AutomaticRefresh && WebConnection.AutomaticRefreshTime > 0)
            {
                autoRefreshTimer.AutoReset = false;
                // AutomaticRefreshTime is treated as minutes. For example, 5 gives 5 × 60 × 1000 =
                // 300000 ms.
                autoRefreshTimer.Interval = (WebConnection.AutomaticRefreshTime * 60 * 1000);
                autoRefreshTimer.Elapsed += AutoRefreshTimer_Elapsed;
                ResetAutoRefreshTimer();
            }

            // Only the Elapsed handler is wired here. The 500 ms interval comes from the field
            // initializer, and UpdateStates starts the timer.
            webBrowserTimer.AutoReset = false;
            webBrowserTimer.Elapsed += webBrowserTimer_Tick;

            // InitToolbar only calls ResetStatus, which this class leaves empty.
            InitToolbar();
        }

        /// <summary>
        /// Exported for Cocoa bindings. The Will/DidChangeValue pair around the write notifies
        /// observers such as a bound back button, so plain field writes would leave the UI stale.
        /// </summary>
        [Export("canGoBack")]
        public bool CanGoBack
        {
            get => canGoBack;
            set
            {
                WillChangeValue("canGoBack");
                canGoBack = value;
                DidChangeValue("canGoBack");
            }
        }

        [Export("canGoForward")]
        public bool CanGoForward
        {
            get => canGoForward;
            set
            {
                WillChangeValue("canGoForward");
                canGoForward = value;
                DidChangeValue("canGoForward");
            }
        }

        public EmbeddedConnectionResult ConnectionResult { get; set; }

        public IFormConnectionContainer EmbeddedContainer { get; set; }

        /// <summary>
        /// Created on the first read after AwakeFromNib has made WebBrowser, and returns null
        /// before that. Once made it stays cached, even after Release clears WebBrowser.
        /// </summary>
        public override ManagedWebView ManagedWebBrowser
        {
            get
            {
                if (managedWebBrowser == null && WebBrowser != null)
                {
                    managedWebBrowser = new ManagedWebView(WebBrowser);
                }
                return managedWebBrowser;
            }
        }

        /// <summary>
        /// Exported so the nib can bind toolbar visibility. AwakeFromNib also reads it to choose
        /// the web view's top constraint.
        /// </summary>
        [Export("showToolbar")]
        public bool ShowToolbar => Connection.Web.ShowToolbar;

        [Export("showURL")]
        public bool ShowURL => Connection.Web.ShowUrl;

        /// <summary>
        /// Reads and writes the toolbar's Url with KVO notification, so a bound URL field follows
        /// UpdateStates. Navigate and Download read the same toolbar value.
        /// </summary>
        [Export("urlString")]
        public string UrlString
        {
            get => freWebBrowserToolBar.Url;
            set
            {
                WillChangeValue("urlString");
                freWebBrowserToolBar.Url = value;
                DidChangeValue("urlString");
            }
        }

        /// <summary>
        /// Evaluated on every read, so its value comes from WebBrowserManager at the time of use
        /// rather than being fixed at construction.
        /// </summary>
        public bool UsePrivateSession => WebBrowserManager.GetPrivateSessionMode(WebConnection);

        public EmbeddedWebKitBrowserPageView View => (EmbeddedWebKitBrowserPageView)base.View;

        public WebViewEvent WebBrowser { get; private set; }

        [Outlet]
        private NSPopUpButton ActionPopUp { get; set; }

        [Outlet]
        private NSTextField navigationBar { get; set; }

        /// <summary>
        /// Builds or reuses the web view configuration, creates the web view, lays it out, attaches
        /// delegates, loads the first request on a fresh configuration, and wires the zoom and
        /// action menu. base.AwakeFromNib runs first so the outlets and View exist.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            WKWebViewConfiguration webViewConfiguration;
            var reusingConfigurationData = false;

            string normalizedUrl;
            NSUrl url;
            // The URL is parsed here only to detect an auth URL. If parsing fails, about:blank is
            // used so detection still gets a value.
            try
            {
                normalizedUrl = EnsureUrlHasScheme(Url);
                url = new NSUrl(normalizedUrl);
            }
            catch
            {
                url = new NSUrl("about:blank");
            }

            string serviceName;
            // An auth URL later switches the configuration to the default data store and the
            // shared process pool, unless a proxy is in use.
            var usesAuthUrl = AuthUrlDetector.IsAuthUrl(url, out serviceName);
            var isProxy = false;

            // Proxy use is only considered on macOS 14 and later, which CanConfigureProxy and
            // ConfigureProxy require. On earlier systems isProxy stays false.
            if (OperatingSystem.IsMacOSVersionAtLeast(14, 0))
            {
                isProxy = CanConfigureProxy();
            }

            // A configuration stored on the connection is reused exactly as it is. None of the
            // data-store, proxy or preference code below runs, and no initial request is loaded
            // further down.
            if (Connection.Web?.WKConfiguration is WKWebViewConfiguration storedConfiguration)
            {
                webViewConfiguration = storedConfiguration;
                reusingConfigurationData = true;
            }
            else
            {
                webViewConfiguration = new WKWebViewConfiguration();

                // On macOS 14 and later, outside non-persistent mode, the data store is identified
                // by the connection ID, so storage stays separate for each connection and is shared
                // by tabs of the same connection. A proxy needs its own store, because the proxy
                // list is set on the store.
                if (Connection.Web?.PrivateSessionMode == WebPrivateSessionMode.NonPersistent || isProxy)
                {
                    // isProxy can only be true on macOS 14 or later, so this else branch is
                    // reached only in NonPersistent mode, with or without a proxy. That mode
                    // always gets a fresh pool and a non-persistent store.
                    if (OperatingSystem.IsMacOSVersionAtLeast(14, 0) && Connection.Web?.PrivateSessionMode != WebPrivateSessionMode.NonPersistent)
                    {
                        // The same connection ID always maps to the same store identifier, which
                        // is how tabs of one connection share cookies and storage.
                        var id = new NSUuid(Connection.ID.ToString());
                        webViewConfiguration.WebsiteDataStore = WKWebsiteDataStore.Create(id);
                    }
                    else
                    {
                        webViewConfiguration.ProcessPool = new WKProcessPool();
                        webViewConfiguration.WebsiteDataStore = WKWebsiteDataStore.NonPersistentDataStore;
                    }
                }
                else if (UsePrivateSession)
                {
                    // A private session outside NonPersistent mode also gets its own process pool
                    // and a store that keeps nothing on disk.
                    webViewConfiguration.ProcessPool = new WKProcessPool();
                    webViewConfiguration.WebsiteDataStore = WKWebsiteDataStore.NonPersistentDataStore;
                }

                // Overrides any private store chosen above, so auth URLs keep their login state in
                // the default store and the shared pool. This is skipped with a proxy, because the
                // proxy list would otherwise be set on the default store.
                if (usesAuthUrl && !isProxy)
                {
                    webViewConfiguration.WebsiteDataStore = WKWebsiteDataStore.DefaultDataStore;
                    webViewConfiguration.ProcessPool = SharedProcessPool.Instance;
                }

                // Runs after the data store is chosen, because ConfigureProxy sets the proxy list
                // on whatever store the configuration holds at this point.
                if (isProxy)
                {
                    ConfigureProxy(webViewConfiguration);
                }

                var webpagePreferences = new WKPreferences();
                webpagePreferences.JavaEnabled = true;
                webpagePreferences.JavaScriptEnabled = true;
                webpagePreferences.PlugInsEnabled = true;
                webViewConfiguration.Preferences = webpagePreferences;
            }


            // The hash codes of the store and pool show in the log whether two tabs share them.
            LogManager.LogDebug($"[{Connection.ID}] cfgReuse={reusingConfigurationData} " +
                                $"isProxy={isProxy} private={UsePrivateSession || Connection.Web?.PrivateSessionMode == WebPrivateSessionMode.NonPersistent} " +
                                $"ds={webViewConfiguration.WebsiteDataStore?.GetHashCode()} pool={webViewConfiguration.ProcessPool?.GetHashCode()} " +
                                $"proxyHost={proxyHost}:{proxyPort} proxyType={proxyType}");


            // Created with an empty frame because its size comes entirely from the constraints
            // added below. Without turning off TranslatesAutoresizingMaskIntoConstraints, the
            // autoresizing constraints would conflict with them.
            WebBrowser = new WebViewEvent(CGRect.Empty, webViewConfiguration, Connection);
            WebBrowser.TranslatesAutoresizingMaskIntoConstraints = false;
            View.AddSubview(WebBrowser);

            // With the toolbar shown, the web view starts 5 points below navigationBar. Otherwise
            // it fills the view from the top.
            if (ShowToolbar)
            {
                View.AddConstraint(NSLayoutConstraint.Create(WebBrowser, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    navigationBar, NSLayoutAttribute.Bottom, 1, 5));
            }
            else
            {
                View.AddConstraint(NSLayoutConstraint.Create(WebBrowser, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    View, NSLayoutAttribute.Top, 1, 0));
            }

            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(WebBrowser, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View,
                    NSLayoutAttribute.Left, 1,
                    0),
                NSLayoutConstraint.Create(WebBrowser, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View,
                    NSLayoutAttribute.Right, 1,
                    0),
                NSLayoutConstraint.Create(WebBrowser, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View,
                    NSLayoutAttribute.Bottom, 1, 0)
            });

            // The navigation delegate keeps a reference to this controller so it can update the
            // KVO properties, the timers and the container state.
            WebBrowser.UIDelegate = new BaseWKUIDelegate(Engine);
            WebBrowser.NavigationDelegate = new NavigationDelegate(this);
            WebBrowser.CustomUserAgent = WebViewUtils.UserAgent;
            WebBrowser.Inspectable = OptionManager.Options.InspectableWebViews;

            // A reused configuration gets no initial request here.
            if (!reusingConfigurationData)
            {
                NSUrl nsurl;
                try
                {
                    // The URL is parsed a second time. On failure the user sees the invalid-URL
                    // message with the raw Url, and about:blank is loaded instead.
                    var normalizedUrl2 = EnsureUrlHasScheme(Url);
                    nsurl = new NSUrl(normalizedUrl2);
                }
                catch
                {
                    nsurl = new NSUrl("about:blank");
                    UIManager.ShowErrorMessage(MsgResources.InvalidUrl, Url);
                }

                // A mutable copy is needed to change cookie handling and cache policy on the
                // request.
                var myRequest = new NSUrlRequest(nsurl).MutableCopy() as NSMutableUrlRequest;

                // A private session turns off cookies and bypasses caches for the first request.
                // Auth URLs keep both because they use the shared default store.
                if (UsePrivateSession && !usesAuthUrl)
                {
                    //private mode follow reload option
                    myRequest.ShouldHandleCookies = false;
                    myRequest.CachePolicy = NSUrlRequestCachePolicy.ReloadIgnoringLocalAndRemoteCacheData;
                }

                WebBrowser.LoadRequest(myRequest);
            }

            //Connect Action Button
            View.CanResetPageZoom = CanResetPageZoom;
            // The view calls these predicates to enable its zoom commands and raises the events to
            // change zoom. Release clears and unsubscribes all of them.
            View.CanZoomPageIn = CanZoomPageIn;
            View.CanZoomPageOut = CanZoomPageOut;

            View.OnResetPageZoom += ResetPageZoom;
            View.OnZoomPageIn += ZoomPageIn;
            View.OnZoomPageOut += ZoomPageOut;

            // In a pull-down button the first menu item is the button face, so the empty item with
            // the action image shows as the button and the download item is the only choice.
            ActionPopUp.PullsDown = true;
            ActionPopUp.Menu.AddItem(new NSMenuItem(string.Empty) { Image = NSImage.ImageNamed("NSActionTemplate") });

            var downloadSelected = new NSMenuItem(UIResources.butDownloadPage);
            downloadSelected.Activated += Download;

            ActionPopUp.Menu.AddItem(downloadSelected);

            // The delay callback runs on a thread-pool thread. FocusContent marshals the
            // first-responder change onto the UI thread itself.
            Task.Delay(250).ContinueWith(_ => FocusContent());
        }

        /// <summary>
        /// Recording details are extracted only for server-target recordings on an
        /// RDMSConnectionDataSource; otherwise the default (false, empty) tuple is passed. Whenever
        /// a recording is required, the sheet must return OK with CanProceed or Connect returns
        /// false, and the sheet controller is released in every case.
        /// </summary>
        public override bool Connect()
        {
            var recordingInfo = (isNotEmpty: false, _url: string.Empty);
            if (FreEmbeddedWebBrowserPager.ConnectionResult.HasSessionRecording &&
                FreEmbeddedWebBrowserPager.ConnectionResult.SessionRecordingTarget == SessionRecordingTarget.Server)
            {
                if (ConnectionManager.DataSource is RDMSConnectionDataSource)
                {
                    recordingInfo = RecorderManager.ExtractRecordingUrl(Engine, this);
                }
            }

            if (FreEmbeddedWebBrowserPager.ConnectionResult.HasSessionRecording)
            {
                var viewController = new RemoteRecordingResolvingViewController(Engine, this, recordingInfo);
                try
                {
                    if (DialogHelper.RunSheetForController(viewController) != DialogResult.OK || !viewController.CanProceed)
                    {
                        return false;
                    }
                }
                finally
                {
                    viewController.Release();
                }
            }

            return true;
        }

        /// <summary>
        /// Stops any session recording for this page before disconnect.
        /// </summary>
        public override void Disconnecting()
        {
            RecorderManager.StopRecording(this);
        }

        /// <summary>
        /// The continuation runs on a thread-pool thread, so key sends go through
        /// ThreadManager.Invoke. Reading task.Result rethrows a failed fill as an
        /// AggregateException through the returned task.
        /// </summary>
        public async Task<(bool IsSet, bool Submitted)> FillAutoLoginAsync(bool alreadySubmitedValue)
        {
            var isSet = false;

            var submited = false;
            return await WebBrowserManager.FillAutoLoginAsync(WebBrowser, WebConnection, Connection, alreadySubmitedValue).ContinueWith(task =>
            {
                isSet = task.Result.IsSet;
                submited = task.Result.Submitted;
                if (isSet)
                {
                    if (WebConnection.AutoSubmit && !string.IsNullOrEmpty(WebConnection.SubmitControlId))
                    {
                        // "[enter]" in any letter case matches after ToUpper. The web view is made
                        // first responder so the Enter key reaches the page.
                        if (WebConnection.SubmitControlId.ToUpper() == "[ENTER]")
                        {
                            ThreadManager.Invoke(() =>
                            {
                                View.Window?.MakeFirstResponder(WebBrowser);
                                SendKeyManager.SendEnter();
                            });

                            submited = true;
                        }
                        else if (WebConnection.SubmitControlId.Contains("{"))
                        {
                            ThreadManager.Invoke(() =>
                            {
                                View.Window?.MakeFirstResponder(WebBrowser);
                                SendKeyManager.Send(WebConnection.SubmitControlId);
                            });

                            submited = true;
                        }
                    }
                }

                return (isSet, submited);
            });
        }

        /// <summary>
        /// Safe to call from background threads, such as the delayed call in AwakeFromNib, because
        /// the first-responder change is invoked through the UI service.
        /// </summary>
        public override void FocusContent()
        {
            base.FocusContent();
            Kernel.UIService.Invoke(() =>
            {
                View?.Window?.MakeFirstResponder(WebBrowser);
            });
        }

        /// <summary>
        /// Snapshots the web view, redraws it into a context of its own size, then scales it to fit
        /// inside the recorder size without enlarging and centres it. For example, 1600x900 into
        /// 800x600 gives factor min(0.5, 0.667) = 0.5, so 800x450 is drawn at x = 0 and y = 75.
        /// </summary>
        public ThumbnailInfo GetThumbnailInfo(int recorderWidth, int recorderHeight)
        {
            var nsBitmapImageRep = View.BitmapImageRepForCachingDisplayInRect(WebBrowser.Bounds);
            WebBrowser.CacheDisplay(WebBrowser.Bounds, nsBitmapImageRep);

            using (var colorSpace = CGColorSpace.CreateDeviceRGB())
            {
                var bitmapContext = new CGBitmapContext(IntPtr.Zero,
                    (nint)WebBrowser.Bounds.Width,
                    (nint)WebBrowser.Bounds.Height, 8,
                    0, colorSpace,
                    CGImageAlphaInfo.PremultipliedLast);
                try
                {
                    bitmapContext.DrawImage(
                        new CGRect(0, 0, WebBrowser.Bounds.Width,
                            WebBrowser.Bounds.Height),
                        nsBitmapImageRep.CGImage);
                    // cgImg and bitmapContext are disposed here. ctx is not disposed and is handed
                    // to ThumbnailInfo.
                    using (var cgImg = bitmapContext.ToImage())
                    {
                        var imageSize = new CGSize(recorderWidth, recorderHeight);
                        var originalSize = new CGSize((nfloat)cgImg.Width, (nfloat)cgImg.Height);
                        var correctedSize = GetCorrectedSize(originalSize, imageSize);

                        var x = Convert.ToInt16((recorderWidth - correctedSize.Width) / 2);
                        var y = Convert.ToInt16((recorderHeight - correctedSize.Height) / 2);

                        var affectedRect = new CGRect(x, y, correctedSize.Width, correctedSize.Height);
                        // The row stride is recorderWidth × 4 bytes. ByteOrder32Little with
                        // NoneSkipFirst stores each pixel as B, G, R and an ignored byte, so alpha
                        // is dropped.
                        var ctx = new CGBitmapContext(IntPtr.Zero, (nint)recorderWidth, (nint)recorderHeight, 8,
                            (nint)recorderWidth * 4, cgImg.ColorSpace, CGBitmapFlags.ByteOrder32Little | CGBitmapFlags.NoneSkipFirst);
                        ctx.DrawImage(affectedRect, cgImg);

                        var parameters = new ThumbnailInfo(this, ctx);

                        return parameters;
                    }
                }
                finally
                {
                    bitmapContext?.Dispose();
                }
            }
        }

        /// <summary>
        /// Each user navigation restarts the auto-refresh period, so a refresh comes a full period
        /// after the last navigation rather than on a fixed schedule.
        /// </summary>
        public void GoBack()
        {
            WebBrowser.GoBack();
            ResetAutoRefreshTimer();
        }

        public void GoForward()
        {
            WebBrowser.GoForward();
            ResetAutoRefreshTimer();
        }

        public void Navigate()
        {
            // Navigates to the toolbar text, which UrlStringChanged and the Navigate: action both
            // lead to.
            WebBrowser.Navigate(freWebBrowserToolBar.Url);
            ResetAutoRefreshTimer();
        }

        public void RefreshPage()
        {
            WebBrowser.Reload();
            ResetAutoRefreshTimer();
        }

        /// <summary>
        /// If base.Release returns false, nothing here is torn down and false is returned. The
        /// delegates are detached before the web view is disposed so late WebKit callbacks cannot
        /// reach this controller.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            if (WebBrowser != null)
            {
                WebBrowser.UIDelegate = null;
                WebBrowser.NavigationDelegate = null;
                WebBrowser.RemoveFromSuperview();
                WebBrowser.Dispose();
                WebBrowser = null;
            }

            autoFillTimer?.Dispose();
            autoRefreshTimer?.Dispose();

            // Clearing the predicates and unsubscribing the events stops the view from calling
            // back into a released controller.
            View.CanResetPageZoom = null;
            View.CanZoomPageIn = null;
            View.CanZoomPageOut = null;

            View.OnResetPageZoom -= ResetPageZoom;
            View.OnZoomPageIn -= ZoomPageIn;
            View.OnZoomPageOut -= ZoomPageOut;

            ReleaseDesignerOutlets();

            return true;
        }

        public void Stop()
        {
        }

        protected override void ResetStatus()
        {
            // not required
        }

        /// <summary>
        /// Returns at once while a fill is running. A submitted result sets AlreadySubmited and
        /// SubmitedDate, which the tick's auto-fill condition reads through AlreadySubmited and
        /// SubmitedTimeoutExpired.
        /// </summary>
        private void AutoFillLogin()
        {
            if (isAutoFilling)
            {
                return;
            }

            isAutoFilling = true;

            FillAutoLoginAsync(AlreadySubmited).ContinueWith(task =>
            {
                if (task.Result.Submitted)
                {
                    AlreadySubmited = true;
                    SubmitedDate = DateTime.Now;
                }

                isAutoFilling = false;
            });
        }

        /// <summary>
        /// Fires on a timer thread. The sender check makes sure only a Timer triggers the fill.
        /// </summary>
        private void AutoFillTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (sender is Timer timer)
            {
                timer.Stop();
                AutoFillLogin();
            }
        }

        private void AutoRefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Refresh is marshalled to the UI thread, and the refresh restarts the timer for the
            // next period.
            if (sender is Timer)
            {
                // Queued to the UI thread. Release may have cleared WebBrowser before the call
                // runs, hence the null check.
                ThreadManager.Invoke(() =>
                {
                    if (WebBrowser != null)
                    {
                        RefreshPage();
                    }
                });
            }
        }

        /// <summary>
        /// False only at the default index. For example, index 3 disables reset, and index 5
        /// enables it.
        /// </summary>
        private bool CanResetPageZoom() => !(currentZoomLevelIndex == DEFAULT_ZOOM_LEVEL_INDEX);

        /// <summary>
        /// At index 10, the last entry (3.0), zooming in is disabled.
        /// </summary>
        private bool CanZoomPageIn() => currentZoomLevelIndex < zoomLevels.Length - 1;

        /// <summary>
        /// At index 0 (0.5), zooming out is disabled.
        /// </summary>
        private bool CanZoomPageOut() => currentZoomLevelIndex > 0;

        /// <summary>
        /// Called from AwakeFromNib before the configuration is built. The connection proxy is
        /// passed as "host:port", and an empty string is passed when neither source is set. C# out
        /// parameters are always assigned, so the proxy fields are written even when the result is
        /// false.
        /// </summary>
        [System.Runtime.Versioning.SupportedOSPlatform("macos14.0")]
        private bool CanConfigureProxy()
        {
            // Connect Through Proxy: Priority = Admin's WP or Connection Web > RDM_WEBVIEW_PROXY (Dev Only)
            var proxyUrl = string.Empty;
            if (Connection.Web.ProxyEnabled && !string.IsNullOrEmpty(Connection.Web.ProxyUrl))
            {
                proxyUrl = $"{Connection.Web.ProxyUrl}:{Connection.Web.ProxyPort}";
            }
            else if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("RDM_WEBVIEW_PROXY")))
            {
                proxyUrl = Environment.GetEnvironmentVariable("RDM_WEBVIEW_PROXY");
            }

            return RDMUrlProtocolRegistrar.TryParseProxy(proxyUrl, out proxyHost, out proxyPort, out proxyType);
        }

        /// <summary>
        /// Does nothing unless CanConfigureProxy left a host. HTTP and HTTPS proxies both use HTTP
        /// CONNECT and SOCKS uses version 5; any other type throws inside the try, where it is
        /// logged silently.
        /// </summary>
        [System.Runtime.Versioning.SupportedOSPlatform("macos14.0")]
        private void ConfigureProxy(WKWebViewConfiguration webViewConfiguration)
        {
            if (string.IsNullOrEmpty(proxyHost))
            {
                LogManager.LogDebug("CanConfigureProxy was not called or returned false");
                return;
            }

            NWEndpoint proxyEndpoint = null;
            NWProxyConfig proxyConfig = null;
            try
            {
                // The port is passed as a string because the endpoint factory takes a service
                // name.
                proxyEndpoint = NWEndpoint.Create(proxyHost, proxyPort.ToString());

                if (proxyEndpoint == null)
                {
                    LogManager.LogDebug($"failed to create proxy endpoint: {proxyHost}:{proxyPort}");
                    return;
                }

                proxyConfig = proxyType switch
                {
                    RDMUrlProtocolRegistrar.ProxyType.Http or RDMUrlProtocolRegistrar.ProxyType.Https
                        => NWProxyConfig.CreateHttpConnect(proxyEndpoint, null),
                    RDMUrlProtocolRegistrar.ProxyType.Socks => NWProxyConfig.CreateSocksV5(proxyEndpoint),
                    _ => throw new ArgumentOutOfRangeException(nameof(proxyType), proxyType.ToString())
                };

                if (proxyConfig == null)
                {
                    LogManager.LogDebug($"failed to create proxy config: {proxyType}");
                    return;
                }

                // Use Proxy User and Password if present
                if (!string.IsNullOrEmpty(Connection.Web.ProxyUsername) &&
                    !string.IsNullOrEmpty(Connection.Web.ProxyPassword))
                {
                    proxyConfig.SetUsernameAndPassword(
                        Connection.Web.ProxyUsername,
                        Connection.Web.ProxyPassword);
                }

                // NSMutableArray retains its elements, so disposing the managed wrappers in the
                // finally block releases only this method's references. The list is set on the
                // store through key-value coding under the "proxyConfigurations" key.
                using var configs = new NSMutableArray<NativeObject>();
                configs.Add(proxyConfig);
                webViewConfiguration?.WebsiteDataStore.SetValueForKey(configs, (NSString)"proxyConfigurations");
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
            }
            finally
            {
                proxyConfig?.Dispose();
                proxyEndpoint?.Dispose();
            }

            // Reached only when the try block ran to its end or threw; the early returns inside it
            // skip this wait. For gateway connections this blocks the calling thread until the
            // proxy port answers or five seconds pass.
            if (Connection.TempConnectionData.ConnectedThroughDaldevelGateway)
            {
                WaitForProxy(proxyHost, proxyPort);
            }
        }

        /// <summary>
        /// Downloads the toolbar URL, which UpdateStates keeps equal to the current page.
        /// </summary>
        private void Download(object sender, EventArgs args) => DownloadManager.SharedManager.StartDownload(new NSUrl(freWebBrowserToolBar.Url), true);

        /// <summary>
        /// The scaled width and height are truncated to whole numbers. For example, 1000 × 0.333
        /// gives 333.
        /// </summary>
        private CGSize GetCorrectedSize(CGSize original, CGSize maxSize)
        {
            var factor = GetResizeFactor(original, maxSize);
            var newWidth = (nint)(original.Width * factor);
            var newHeight = (nint)(original.Height * factor);
            return new CGSize(newWidth, newHeight);
        }

        /// <summary>
        /// Capped at 1 so small pages are never enlarged. For example, 400x300 into 800x600 gives
        /// min(2, 2) = 2, which becomes 1.
        /// </summary>
        private double GetResizeFactor(CGSize imageSize, CGSize maxSize)
        {
            var factor = Math.Min(maxSize.Width / imageSize.Width, maxSize.Height / imageSize.Height);

            if (factor > 1)
            {
                factor = 1;
            }

            return factor;
        }

        private void InitToolbar()
        {
            ResetStatus();
        }

        /// <summary>
        /// Does nothing when automatic refresh is off. Stop followed by Start restarts the full
        /// interval from now.
        /// </summary>
        private void ResetAutoRefreshTimer()
        {
            if (WebConnection == null || !WebConnection.AutomaticRefresh || WebConnection.AutomaticRefreshTime <= 0 || autoRefreshTimer == null)
            {
                return;
            }

            autoRefreshTimer.Stop();
            autoRefreshTimer.Start();
        }

        /// <summary>
        /// Checks the predicate first, so a reset at the default index leaves PageZoom untouched.
        /// </summary>
        private void ResetPageZoom()
        {
            if (CanResetPageZoom())
            {
                currentZoomLevelIndex = DEFAULT_ZOOM_LEVEL_INDEX;
                WebBrowser.PageZoom = zoomLevels[currentZoomLevelIndex];
            }
        }

        private static string EnsureUrlHasScheme(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return url;
            }

            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase) &&
                !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) &&
                !url.StartsWith("about:", StringComparison.OrdinalIgnoreCase))
            {
                return "http://" + url;
            }

            return url;
        }

        /// <summary>
        /// Keeps the base Url and the toolbar text in step.
        /// </summary>
        private void SetupUrl(string urlParameter)
        {
            Url = urlParameter;
            freWebBrowserToolBar.Url = urlParameter;
        }

        /// <summary>
        /// Each cycle passes pollDelay to the TCP check and then sleeps 100 ms. It returns on the
        /// first open port or after five seconds, logging the elapsed time either way and never
        /// throwing.
        /// </summary>
        [System.Runtime.Versioning.SupportedOSPlatform("macos14.0")]
        private static void WaitForProxy(string host, int port)
        {
            // Give up after a few seconds.
            var timeout = TimeSpan.FromSeconds(5);
            // Can't be too high, as this blocks UI and we don't want the app to be unresponsive
            const int pollFrequency = 100;
            var pollDelay = TimeSpan.FromMilliseconds(pollFrequency);
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();

            while (stopwatch.Elapsed < timeout)
            {
                // Use core's TCP port checker
                if (Core.TcpHelper.IsPortOpen(host, port, pollDelay))
                {
                    stopwatch.Stop();
                    LogManager.LogDebug($"waited {stopwatch.ElapsedMilliseconds}ms for proxy to be ready");
                    return;
                }
                Thread.Sleep(pollDelay);
            }

            stopwatch.Stop();
            LogManager.LogSilentError($"proxy not ready after waiting {stopwatch.ElapsedMilliseconds}ms");
        }

        /// <summary>
        /// Fires on a timer thread, so all work is marshalled to the UI thread. Nothing happens
        /// until the web view has a URL.
        /// </summary>
        private void webBrowserTimer_Tick(object sender, EventArgs e)
        {
            ThreadManager.Invoke(() =>
            {
                if (WebBrowser?.Url == null) return;

                // Only an explicit True copies the page title to the tab; Default and False leave
                // it alone.
                if (Connection.Web.UseWebPageTitle == DefaultBoolean.True)
                {
                    FreEmbeddedWebBrowserPager.EmbeddedContainer.Title = WebBrowser.Title;
                }

                freWebBrowserToolBar.Url = WebBrowser.Url.AbsoluteString;
                ResetStatus();
                // Writes the toolbar's favicon into the slot chosen in the constructor.
                ImageList.Images[ImageIndex] = freWebBrowserToolBar.Favicon;

                //Check if working in a embedded web page pager
                if (FreEmbeddedWebBrowserPager.ProcessAction())
                {
                    return;
                }

                // Auto-fill runs only if enabled and the submit timeout has expired, and then only
                // if nothing has been submitted yet or a resubmit timeout is set.
                if (WebConnection.AutoFillLogin && SubmitedTimeoutExpired)
                {
                    if (!AlreadySubmited || WebConnection.ResubmitTimeout > 0)
                    {
                        //Fill to the login form
                        if (WebConnection != null && WebConnection.EnableAutoFillDelay)
                        {
                            // Restarting the timer delays the fill by the configured interval
                            // measured from this tick.
                            autoFillTimer.Stop();
                            autoFillTimer.Start();
                        }
                        else
                        {
                            AutoFillLogin();
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Pre-increment moves then reads. For example, index 3 becomes 4, giving PageZoom 1.15.
        /// </summary>
        private void ZoomPageIn()
        {
            if (CanZoomPageIn())
            {
                WebBrowser.PageZoom = zoomLevels[++currentZoomLevelIndex];
            }
        }

        /// <summary>
        /// Pre-decrement moves then reads. For example, index 3 becomes 2, giving PageZoom 0.85.
        /// </summary>
        private void ZoomPageOut()
        {
            if (CanZoomPageOut())
            {
                WebBrowser.PageZoom = zoomLevels[--currentZoomLevelIndex];
            }
        }

        /// <summary>
        /// Action selectors that the nib's buttons call; each one forwards to the public method
        /// with the same meaning.
        /// </summary>
        [Action("GoBack:")]
        private void GoBack(NSObject sender)
        {
            GoBack();
        }

        [Action("GoForward:")]
        private void GoForward(NSObject sender)
        {
            GoForward();
        }

        [Action("Navigate:")]
        private void Navigate(NSObject sender)
        {
            Navigate();
        }

        [Action("Reload:")]
        private void Reload(NSObject sender)
        {
            RefreshPage();
        }

        [Action("ShowDownloads:")]
        private void ShowDownloads(NSObject sender)
        {
            DownloadManager.SharedManager.ShowDownloadWindow(Engine);
        }

        /// <summary>
        /// Fires when the bound URL field commits, so the typed text is already in the toolbar Url
        /// that Navigate reads.
        /// </summary>
        [Action("UrlStringChanged:")]
        private void UrlStringChanged(NSObject sender)
        {
            Navigate();
        }

        /// <summary>
        /// Disposes the outlet wrappers and nulls them, so later access sees null instead of a
        /// disposed object.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (navigationBar != null)
            {
                navigationBar.Dispose();
                navigationBar = null;
            }

            if (ActionPopUp != null)
            {
                ActionPopUp.Dispose();
                ActionPopUp = null;
            }
        }

        #region Sharing process pool

        /// <summary>
        /// One process pool created on first use and shared by every web view that opens an auth
        /// URL without a proxy.
        /// </summary>
        private static class SharedProcessPool
        {
            public static WKProcessPool Instance { get; } = new();
        }

        #endregion

        #region WKWebView Sub class

        /// <summary>
        /// Keeps the connection it was created for. Find-panel actions are turned into the
        /// OnShowSearch event.
        /// </summary>
        public class WebViewEvent : WKWebView
        {
            public delegate void SearchPanelEventHandler();

            public Connection Connection;

            public WebViewEvent(NSCoder coder) : base(coder)
            {
            }

            public WebViewEvent(CGRect frame, WKWebViewConfiguration configuration, Connection connection) : base(frame, configuration)
            {
                Connection = connection;
            }

            protected internal WebViewEvent(NativeHandle handle) : base(handle)
            {
            }

            protected WebViewEvent(NSObjectFlag t) : base(t)
            {
            }

            public event SearchPanelEventHandler OnShowSearch;

            [Export("performFindPanelAction:")]
            public void PerformFindPanelAction(NSObject sender)
            {
                // Only a menu item with tag 1 raises the event; all other senders and tags are
                // ignored.
                if (sender is not NSMenuItem menuItem || menuItem.Tag != 1)
                {
                    return;
                }

                FocusSearchField();
            }

            private void FocusSearchField()
            {
                OnShowSearch?.Invoke();
            }
        }

        #endregion

        /// <summary>
        /// Also acts as the delegate for downloads that navigations turn into, so download progress
        /// and failures reach DownloadManager.
        /// </summary>
        private class NavigationDelegate : BaseWKNavigationDelegate, IWKDownloadDelegate
        {
            private readonly EmbeddedWebKitBrowserPageViewController controller;
            /// <summary>
            /// Holds the absolute URLs of custom-scheme navigations already blocked once. A URL's
            /// presence marks the next attempt at it as a repeat, and the set is cleared on every
            /// finished navigation.
            /// </summary>
            private readonly Dictionary<string, DateTime> customSchemeAttempts = [];

            public NavigationDelegate(EmbeddedWebKitBrowserPageViewController controller)
            {
                this.controller = controller;
            }

            /// <summary>
            /// Writes each download to a new GUID-named .tmp file in the temp folder.
            /// DownloadManager gets the suggested name and that path, so the final name can differ
            /// from the file on disk.
            /// </summary>
            public void DecideDestination(WKDownload download, NSUrlResponse response, string suggestedFilename, Action<NSUrl> completionHandler)
            {
                var fileName = $"{Guid.NewGuid()}.tmp";
                var path = Path.Combine(Path.GetTempPath(), fileName);
                completionHandler(NSUrl.FromFilename(path));
                DownloadManager.SharedManager.AddDownload(download, suggestedFilename, path);
            }

            /// <summary>
            /// Decides each navigation exactly once, in the order: scheme routing, Windows-auth
            /// reissue, download, then allow. Any exception cancels the navigation, and the finally
            /// block always clears the container's processing flag.
            /// </summary>
            public override void DecidePolicy(WKWebView webView, WKNavigationAction navigationAction, Action<WKNavigationActionPolicy> decisionHandler)
            {
                try
                {
                    // Handle non-HTTP schemes FIRST, before any logging or other operations
                    if (navigationAction?.Request?.Url is { } earlyUrl)
                    {
                        var early = earlyUrl.Scheme?.ToLowerInvariant();

                        switch (early)
                        {
                            case "tel":
                            case "mailto":
                            case "sms":
                            case "facetime":
                                // Open with external app and cancel
                                NSApplication.SharedApplication.InvokeOnMainThread(() =>
                                {
                                    NSWorkspace.SharedWorkspace.OpenUrl(earlyUrl);
                                    decisionHandler(WKNavigationActionPolicy.Cancel);
                                });
                                return;

                            case "data":
                                // Main frame renders inline; otherwise load the request here then Cancel
                                var tf = navigationAction.TargetFrame;
                                // A null target frame (for example a new-window request) also
                                // takes this branch: the request is reloaded into this web view
                                // and the original navigation cancelled.
                                if (tf is not { MainFrame: true })
                                {
                                    webView.LoadRequest(navigationAction.Request);
                                    decisionHandler(WKNavigationActionPolicy.Cancel);
                                }
                                else
                                {
                                    decisionHandler(WKNavigationActionPolicy.Allow);
                                }
                                return;

                            case "http":
                            case "https":
                            case "file":
                            case "about":
                            case "blob":
                                // Continue to normal HTTP logging and processing
                                break;

                            default:
                                // Track additional metadata for better logging
                                var timestamp = DateTime.Now;
                                var url = earlyUrl.AbsoluteString;

                                // Check if this is a new attempt or repeated
                                var hasPreviousAttempt = customSchemeAttempts.ContainsKey(url);

                                if (hasPreviousAttempt)
                                {
                                    // This is a repeated attempt (likely user action)
                                    LogManager.LogDebug($"Allowing custom scheme (user action): {url}");

                                    // Final attempt: let NSWorkspace handle it one more time (if handler is registered)
                                    var handlerUrl = NSWorkspace.SharedWorkspace.UrlForApplication(earlyUrl);
                                    if (handlerUrl != null)
                                    {
                                        NSApplication.SharedApplication.InvokeOnMainThread(() =>
                                        {
                                            NSWorkspace.SharedWorkspace.OpenUrl(earlyUrl);
                                        });
                                    }
                                }
                                else
                                {
                                    // First attempt - log and block (likely automatic)
                                    LogManager.LogDebug($"Blocking custom scheme (automatic trigger): {url}");
                                    customSchemeAttempts[url] = timestamp;
                                }

                                decisionHandler(WKNavigationActionPolicy.Cancel);
                                return;
                        }
                    }

                    // In Windows authentication mode every main-frame navigation without an
                    // Authorization header is cancelled and reissued with a bare "Basic"
                    // Authorization header so the server answers with a challenge.
                    if (controller?.Connection?.Web.AuthenticationMode == WebBrowserAuthenticationMode.WindowsAuthentication
                        && navigationAction?.Request?.Url is not null
                        && navigationAction.TargetFrame is { MainFrame: true }
                        && navigationAction.Request.Header("Authorization") == null)
                    {
                        // The reissued request carries an Authorization header, so its own
                        // DecidePolicy call skips this branch and the reissue does not repeat.
                        var request = navigationAction.Request;

                        if (request.MutableCopy() is NSMutableUrlRequest mutableRequest)
                        {
                            mutableRequest["Authorization"] = "Basic"; //Trigger challenge
                            webView.LoadRequest(mutableRequest);
                            decisionHandler(WKNavigationActionPolicy.Cancel);
                            return;
                        }
                    }

                    // Choosing Download makes WebKit call NavigationActionDidBecomeDownload, which
                    // attaches this delegate.
                    if (navigationAction.ShouldPerformDownload)
                    {
                        decisionHandler(WKNavigationActionPolicy.Download);
                        return;
                    }

                    decisionHandler(WKNavigationActionPolicy.Allow);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"[DecidePolicy] Exception: {ex}");
                    decisionHandler(WKNavigationActionPolicy.Cancel);
                }
                finally
                {
                    // Clearing the flag even on Allow is safe for the UI:
                    // DidStartProvisionalNavigation sets it again when the allowed navigation
                    // actually starts.
                    if (controller?.FreEmbeddedWebBrowserPager?.EmbeddedContainer != null)
                    {
                        controller.FreEmbeddedWebBrowserPager.EmbeddedContainer.IsProcessing = false;
                    }
                }
            }

            [Export("download:didFailWithError:resumeData:")]
            public void DidFail(WKDownload download, NSError error, NSData resumeData)
            {
                DownloadManager.SharedManager.Fail(download, error, resumeData);
            }

            /// <summary>
            /// A navigation that fails after committing only updates states; no error page is
            /// shown.
            /// </summary>
            public override void DidFailNavigation(WKWebView webView, WKNavigation navigation, NSError error)
            {
                UpdateStates(webView);
            }

            public override void DidFailProvisionalNavigation(WKWebView webView, WKNavigation navigation, NSError error)
            {
                if (controller.FreEmbeddedWebBrowserPager?.EmbeddedContainer != null)
                {
                    controller.FreEmbeddedWebBrowserPager.EmbeddedContainer.IsProcessing = false;
                }

                // Ignore NSURL canceled error. NSURLErrorCancelled (-999)
                if (error.Code.ToInt32() == -999)
                {
                    return;
                }

                LogManager.LogDebug($"didFailProvisionalNavigation: {error.Code} {error.LocalizedDescription}");

                // Builds a small error page from the error's description and code. The proxy
                // address and gateway flag are added only when a proxy host was configured.
                var html = new StringBuilder();

                html.Append($"<html><body><h2>{error.LocalizedDescription}</h2>");
                html.Append($"<footer>");

                html.Append($"Error Code: {error.Code.ToInt32()}");

                // Append Proxy info only if we tried to connect through a proxy
                if (!string.IsNullOrEmpty(controller.proxyHost))
                {
                    html.Append(
                        $" - Proxy Address: {controller.proxyHost}:{controller.proxyPort} - Gateway: {controller.Connection.TempConnectionData.ConnectedThroughDaldevelGateway}");
                }

                html.Append($"</footer>");
                html.Append($"</body></html>");
                // Uses the failed page's URL as the base, or about:blank when there is none.
                webView.LoadHtmlString(new NSString(html.ToString()), webView.Url ?? new NSUrl("about:blank"));
            }

            [Export("downloadDidFinish:")]
            public void DidFinish(WKDownload download)
            {
                DownloadManager.SharedManager.Finish(download);
            }

            public override void DidFinishNavigation(WKWebView webView, WKNavigation navigation)
            {
                // Clear custom scheme attempts on successful navigation
                // This ensures the next user click starts fresh
                customSchemeAttempts.Clear();

                UpdateStates(webView);
            }

            /// <summary>
            /// Basic or Digest credentials are supplied only on the first try, with a configured
            /// user name, when the challenge host matches the connection URL. Retries fall back to
            /// default handling, so a wrong password does not loop. The finally block makes sure
            /// the handler runs once on every path, including the early return.
            /// </summary>
            public override void DidReceiveAuthenticationChallenge(WKWebView webView,
                NSUrlAuthenticationChallenge challenge,
                Action<NSUrlSessionAuthChallengeDisposition, NSUrlCredential> completionHandler)
            {
                var disposition = NSUrlSessionAuthChallengeDisposition.PerformDefaultHandling;
                NSUrlCredential credential = null;

                try
                {
                    if (challenge is null || challenge.ProtectionSpace is null)
                    {
                        return;
                    }

                    var connection = controller.Connection;

                    if ((challenge.ProtectionSpace.AuthenticationMethod == NSUrlProtectionSpace.AuthenticationMethodHTTPBasic ||
                         challenge.ProtectionSpace.AuthenticationMethod == NSUrlProtectionSpace.AuthenticationMethodHTTPDigest) && connection != null)
                    {
                        if (!string.IsNullOrEmpty(connection.Web.UserName) && webView.Url != null &&
                            challenge.PreviousFailureCount == 0 &&
                            IsConfiguredHost(challenge.ProtectionSpace.Host))
                        {
                            // The credential is stored for the current page's host, port and
                            // scheme with the challenge's realm and method, and is kept only for
                            // the session.
                            var protectionSpace = new NSUrlProtectionSpace(webView.Url.Host,
                                webView.Url.Port,
                                webView.Url.Scheme,
                                challenge.ProtectionSpace.Realm, challenge.ProtectionSpace.AuthenticationMethod);
                            credential = new NSUrlCredential(connection.Web.UserName, connection.Web.Password, NSUrlCredentialPersistence.ForSession);
                            disposition = NSUrlSessionAuthChallengeDisposition.UseCredential;

                            NSUrlCredentialStorage.SharedCredentialStorage.SetCredential(credential, protectionSpace);
                            return;
                        }
                    }

                    // Server trust is accepted only when the system evaluation succeeds; otherwise
                    // default handling applies.
                    if (challenge.ProtectionSpace.AuthenticationMethod == NSUrlProtectionSpace.AuthenticationMethodServerTrust)
                    {
                        var trust = challenge.ProtectionSpace.ServerSecTrust;
                        if (trust != null)
                        {
                            if (trust.Evaluate(out NSError _))
                            {
                                credential = NSUrlCredential.FromTrust(trust);
                                disposition = NSUrlSessionAuthChallengeDisposition.UseCredential;
                            }
                        }
                        else
                        {
                            Kernel.UIService.Invoke(() => LogManager.LogSilentError($"Authentication challenge with method {challenge.ProtectionSpace.AuthenticationMethod} failed: No Server Trust"));
                        }
                    }
                }
                finally
                {
                    completionHandler(disposition, credential);
                }
            }

            /// <summary>
            /// Download challenges get only the server-trust check; Basic and Digest challenges
            /// always get default handling here.
            /// </summary>
            [Export("download:didReceiveAuthenticationChallenge:completionHandler:")]
            public void DidReceiveAuthenticationChallenge(WKDownload download,
                NSUrlAuthenticationChallenge challenge,
                Action<NSUrlSessionAuthChallengeDisposition, NSUrlCredential> completionHandler)
            {
                var disposition = NSUrlSessionAuthChallengeDisposition.PerformDefaultHandling;
                NSUrlCredential credential = null;

                try
                {
                    if (challenge.ProtectionSpace.AuthenticationMethod == NSUrlProtectionSpace.AuthenticationMethodServerTrust)
                    {
                        var trust = challenge.ProtectionSpace.ServerSecTrust;
                        if (trust != null)
                        {
                            if (trust.Evaluate(out NSError _))
                            {
                                credential = NSUrlCredential.FromTrust(trust);
                                disposition = NSUrlSessionAuthChallengeDisposition.UseCredential;
                            }
                        }
                        else
                        {
                            Kernel.UIService.Invoke(() => LogManager.LogSilentError($"Authentication challenge with method {challenge.ProtectionSpace.AuthenticationMethod} failed: No Server Trust"));
                        }
                    }
                }
                finally
                {
                    completionHandler(disposition, credential);
                }
            }

            /// <summary>
            /// Marks the container busy. DecidePolicy, UpdateStates and provisional failure clear
            /// it again.
            /// </summary>
            public override void DidStartProvisionalNavigation(WKWebView webView, WKNavigation navigation)
            {
                if (controller.FreEmbeddedWebBrowserPager?.EmbeddedContainer != null)
                {
                    controller.FreEmbeddedWebBrowserPager.EmbeddedContainer.IsProcessing = true;
                }
            }

            /// <summary>
            /// Without this delegate, the destination, finish and failure callbacks for the
            /// download would not reach DownloadManager.
            /// </summary>
            public override void NavigationActionDidBecomeDownload(WKWebView webView,
                WKNavigationAction navigationAction,
                WKDownload download)
            {
                download.Delegate = this;
            }

            public override void NavigationResponseDidBecomeDownload(WKWebView webView,
                WKNavigationResponse navigationResponse,
                WKDownload download)
            {
                download.Delegate = this;
            }

            private bool IsConfiguredHost(string host)
            {
                if (string.IsNullOrEmpty(host) ||
                    !Uri.TryCreate(EnsureUrlHasScheme(controller.Url), UriKind.Absolute, out var configuredUri))
                {
                    return false;
                }

                return string.Equals(configuredUri.DnsSafeHost, host.Trim('[', ']'), StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// The timer restart schedules the page-state sync 500 ms later and happens only when
            /// the pager has a container. The URL and history flags are always updated through
            /// their KVO setters.
            /// </summary>
            private void UpdateStates(WKWebView webView)
            {
                if (controller.FreEmbeddedWebBrowserPager?.EmbeddedContainer != null)
                {
                    controller.FreEmbeddedWebBrowserPager.EmbeddedContainer.IsProcessing = false;

                    controller.webBrowserTimer.Stop();
                    controller.webBrowserTimer.Start();
                }

                controller.UrlString = webView.Url?.AbsoluteString ?? string.Empty;
                controller.CanGoBack = webView.CanGoBack;
                controller.CanGoForward = webView.CanGoForward;
            }
        }
    }
}
