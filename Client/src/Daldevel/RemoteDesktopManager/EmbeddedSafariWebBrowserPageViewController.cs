/*
 * Hosts one WebKit WebView page inside an embedded browser pager and ties it to a toolbar model, a
 * favicon slot and optional auto-fill of login forms. The constructor records the URL, the favicon
 * slot and a one-shot auto-fill timer. AwakeFromNib then registers an optional proxy mapping,
 * configures the WebView and its delegates, and navigates. The nested frame-load delegate sets the
 * container's busy flag, title and URL, and after a main-frame load calls back into the page to
 * refresh the favicon and try auto-fill, either at once or through the timer.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Frames.Embedded;
using Daldevel.RemoteDesktopManager.Properties;
using System.Timers;
using Daldevel.RemoteDesktopManager.Services;
using Client.Controls;
using WebKit;
using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedSafariWebBrowserPageViewController")]
    public class EmbeddedSafariWebBrowserPageViewController : EmbeddedWebBrowserPageViewController, IWebBrowserToolbarController
    {
	    /// <summary>
	    /// Host and port taken from the page URL to key the proxy mapping. An empty host means
	    /// nothing was registered, so Disconnecting skips unregistering.
	    /// </summary>
	    private string _proxyWebHost;
	    private int _proxyWebPort;
        private WebView _webBrowser;
        /// <summary>
        /// One-shot timer (AutoReset false) that delays auto-fill by WebConnection.AutoFillDelay
        /// milliseconds. Its Elapsed event runs on a thread-pool thread, which is why the handler
        /// marshals back through ThreadManager.
        /// </summary>
        private readonly System.Timers.Timer _timerAutoFill = new System.Timers.Timer();
        private readonly WebBrowserToolBar _webBrowserToolBar = new WebBrowserToolBar();

        /// <summary>
        /// imlFavicon and webConnection must be non-null, since Images.Count and AutoFillDelay are
        /// read directly here.
        /// </summary>
        public EmbeddedSafariWebBrowserPageViewController(string url, EmbeddedWebBrowserPagerViewController freEmbeddedWebBrowserPager, Core.Graphics.ImageList imlFavicon, Business.Connection connection, IWebConnection webConnection)
            : base("EmbeddedSafariWebBrowserPageViewController")
        {
            _webBrowserToolBar.Controller = this;
            SetHistory(url);
            FreEmbeddedWebBrowserPager = freEmbeddedWebBrowserPager;
            ImageList = imlFavicon;
            // The page's favicon slot is the last image present at construction, so a list of 3
            // images gives index 2. That slot is overwritten after each main-frame load.
            ImageIndex = imlFavicon.Images.Count - 1;
            WebConnection = webConnection;
            Connection = connection;
            _timerAutoFill.AutoReset = false;
            _timerAutoFill.Interval = WebConnection.AutoFillDelay;
            _timerAutoFill.Elapsed += _timerAutoFill_Elapsed;
            ResetStatus();
        }

        [Export("canGoBack")]
        public bool CanGoBack
        {
	        get { return webBrowser.CanGoBack(); }
        }

        [Export("canGoForward")]
        public bool CanGoForward
        {
	        get { return webBrowser.CanGoForward(); }
        }

        public new EmbeddedSafariWebBrowserPageView View
        {
            get { return (EmbeddedSafariWebBrowserPageView)base.View; }
        }

        public WebView WebBrowser { get { return webBrowser; } }

        /// <summary>
        /// The setter wraps the change in WillChangeValue/DidChangeValue so key-value observers of
        /// urlString are notified. The getter reads the toolbar model, so SetHistory and
        /// WebNeedInputElements, which write the toolbar directly, raise no notification.
        /// </summary>
        [Export("urlString")]
        public string UrlString
        {
	        get { return _webBrowserToolBar.Url; }
	        set
	        {
		        WillChangeValue("urlString");
				_webBrowserToolBar.Url = value;
		        DidChangeValue("urlString");
	        }
        }

        /// <summary>
        /// Set from the nib when it loads, so it is null before AwakeFromNib and is nulled again by
        /// ReleaseDesignerOutlets.
        /// </summary>
        [Outlet]
        private WebView webBrowser
        {
            get { return _webBrowser; }
            set { _webBrowser = value; }
        }

        public override void AwakeFromNib()
        {
	        // A proxy mapping is registered only when proxying is enabled, a proxy URL is set and
	        // the page URL yields a host. The page's host and port are then mapped to the
	        // connection's proxy URL and port.
	        if (Connection.Web.ProxyEnabled)
	        {
		        if (!string.IsNullOrEmpty(Connection.Web.ProxyUrl))
		        {
			        // Reset before parsing, so a missing or hostless URL leaves the empty host
			        // that Disconnecting treats as nothing registered.
			        _proxyWebHost = string.Empty;
			        _proxyWebPort = 0;

			        if (!string.IsNullOrEmpty(Url))
			        {
				        var url = new NSUrl(Url);
				        _proxyWebHost = url.Host;
				        _proxyWebPort = url.Port;
			        }

			        if (!string.IsNullOrEmpty(_proxyWebHost))
				        RDMUrlProtocol.RegisterProxy(_proxyWebHost, _proxyWebPort, Connection.Web.ProxyUrl, Connection.Web.ProxyPort);
		        }

	        }

            webBrowser.CustomUserAgent = "Mozilla/5.0 (Macintosh; U; PPC Mac OS X 10_5_7; de-de) AppleWebKit/530.19.2 (KHTML, like Gecko) Version/4.0.2 Safari/530.19.1";
            webBrowser.Preferences.JavaEnabled = true;
            webBrowser.Preferences.JavaScriptEnabled = true;
            webBrowser.Preferences.PlugInsEnabled = true;
            webBrowser.UIDelegate = new Webkit_UIDelegate();
            webBrowser.PolicyDelegate = new BaseWebPolicyDelegate(true);
            // Certificate errors are ignored only when a pager exists and asks for it.
            webBrowser.FrameLoadDelegate = new PageFrameLoadDelegate(this, FreEmbeddedWebBrowserPager != null && FreEmbeddedWebBrowserPager.IgnoreCertificateErrors);

            // Navigation starts only after all three delegates are attached, so the first load's
            // callbacks reach them.
            webBrowser.Navigate(Url);

            base.AwakeFromNib();
        }

        /// <summary>
        /// Returns true at once, overriding the base's false. Loading already begins in
        /// AwakeFromNib.
        /// </summary>
        public override bool Connect()
        {
	        return true;
        }
        /// <summary>
        /// Passes the host and port captured in AwakeFromNib together with the connection's current
        /// proxy URL and port.
        /// </summary>
        public override void Disconnecting()
        {
	        if (!string.IsNullOrEmpty(_proxyWebHost))
	        {
		        RDMUrlProtocol.UnregisterProxy(_proxyWebHost, _proxyWebPort, Connection.Web.ProxyUrl, Connection.Web.ProxyPort);
	        }
        }

	    /// <summary>
	    /// Hands the form filling to WebBrowserManager along with whether a submit already
	    /// happened. The submited output reports whether this call submitted the form.
	    /// </summary>
	    public void FillAutoLogin(bool alreadySubmitedValue, out bool submited)
        {
            bool temp = WebBrowserManager.FillAutoLogin(webBrowser, WebConnection, alreadySubmitedValue, out submited);
        }

        /// <summary>
        /// Focus moves on the UI thread, and only when the view is in a window. Any exception from
        /// the invocation is swallowed, so focusing never fails the caller.
        /// </summary>
        public override void FocusContent()
        {
            base.FocusContent();
            try
            {
                Kernel.UIService.Invoke(() =>
                {
                    if (View != null && View.Window != null)
                    {
                        bool b = View.Window.MakeFirstResponder(webBrowser);
                    }
                });
            }
            catch { }
        }

        public void GoBack()
        {
            bool temp = webBrowser.GoBack();
        }

        public void GoForward()
        {
            webBrowser.GoForward();
        }

        /// <summary>
        /// Loads whatever address the toolbar model currently holds, for example one typed in the
        /// address field.
        /// </summary>
        public void Navigate()
        {
            webBrowser.Navigate(_webBrowserToolBar.Url);
        }

        public void RefreshPage()
        {
            webBrowser.Reload(this);
        }

        public void Stop()
        {

        }

        /// <summary>
        /// Returns false when the base refuses the release, and then leaves the WebView and timer
        /// untouched. Clearing FrameLoadDelegate before Close stops load callbacks from reaching
        /// this page while it is torn down.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            if (webBrowser != null)
            {
                webBrowser.FrameLoadDelegate = null;
                webBrowser.Close();
            }

            _timerAutoFill?.Dispose();

			ReleaseDesignerOutlets();

            return true;
        }

        protected override void ResetStatus()
        {
        }

        /// <summary>
        /// Records the submit time only when a submit actually happened, and SubmitedTimeoutExpired
        /// later measures against that time.
        /// </summary>
        void TryFillAutoLogin()
        {
            bool submited;
	        FillAutoLogin(AlreadySubmited, out submited);
            if (submited)
            {
                AlreadySubmited = true;
                SubmitedDate = DateTime.Now;
            }
        }

        /// <summary>
        /// The fill touches the WebView, so it is marshalled from the timer's pool thread through
        /// ThreadManager.Invoke.
        /// </summary>
        private void _timerAutoFill_Elapsed(object sender, ElapsedEventArgs e)
        {
            System.Timers.Timer timer = sender as System.Timers.Timer;
            if (timer != null)
            {
                timer.Stop();
                ThreadManager.Invoke(() =>
                {//the frame should be ready to be fill at this point, but it's not always the case, so we add a delay
                    TryFillAutoLogin();
                });
            }
        }

        /// <summary>
        /// Seeds both the base Url, which AwakeFromNib parses for the proxy host and navigates to,
        /// and the toolbar address.
        /// </summary>
        private void SetHistory(string url)
        {
            Url = url;
            _webBrowserToolBar.Url = url;
        }

        /// <summary>
        /// Runs after each main-frame load finishes, called from
        /// PageFrameLoadDelegate.FinishedLoad. It returns early when the WebView reports no
        /// main-frame URL.
        /// </summary>
        private void webBrowser_WebNeedInputElements(object sender, EventArgs e)
        {
            if (webBrowser.MainFrameUrl == null)
                return;

            _webBrowserToolBar.Url = webBrowser.MainFrameUrl;
            ResetStatus();
            // Replaces this page's slot in the shared favicon list. The toolbar supplies a default
            // web icon when no favicon was set.
            ImageList.Images[ImageIndex] = _webBrowserToolBar.Favicon;

            if (WebConnection.AutoFillLogin)
            {
                if (SubmitedTimeoutExpired)
                {

                    // A fill needs auto-fill enabled, an expired resubmit timeout, and either no
                    // earlier submit or a positive timeout. With ResubmitTimeout 30 and a submit
                    // 10 s ago, nothing happens, and at 31 s it fills again. With a timeout of 0,
                    // only the first submit ever happens.
                    if (!AlreadySubmited || WebConnection.ResubmitTimeout > 0)
                    {
                        if (WebConnection != null && WebConnection.EnableAutoFillDelay)
                        {
                            // Stop followed by Start restarts the one-shot countdown, so several
                            // loads inside the delay produce a single fill.
                            _timerAutoFill.Stop();
                            _timerAutoFill.Start();
                        }
                        else
                        {
                            TryFillAutoLogin();
                        }

                    }
                }
            }
        }

        #region Action
        #pragma warning disable
        //Needed for menu event
        [Action("butGoBack_Click:")]
        private void butGoBack_Click(NSObject sender)
        {
            GoBack();
        }

        [Action("butGoForward_Click:")]
        private void butGoForward_Click(NSObject sender)
        {
            GoForward();
        }

        [Action("butNavigate_Click:")]
        private void butNavigate_Click(NSObject sender)
        {
            Navigate();
        }

        [Action("butReload_Click:")]
        private void butReload_Click(NSObject sender)
        {
            RefreshPage();
        }

        [Action("butShowDownloadsClick:")]
        private void butShowDownloadsClick(NSObject sender)
        {
            DownloadManager.SharedManager.ShowDownloadWindow();
        }

        [Action("stringURL_EnterPressed:")]
        private void stringURL_EnterPressed(NSObject sender)
        {
            // Enter in the address field acts like the navigate button.
            butNavigate_Click(null);
        }
        #pragma warning restore
        //Release the objects that may leak
        private void ReleaseDesignerOutlets()
        {
	        // Runs after Close in Release. Nulling the outlet makes the delayed title update in
	        // FinishedLoad skip the disposed view.
	        if (webBrowser != null)
	        {
		        webBrowser.Dispose();
		        webBrowser = null;
	        }
        }
        #endregion

        /// <summary>
        /// Maps WebKit frame-load events onto the pager's embedded container. The busy flag goes on
        /// at provisional start and off on failure or finish, and a finished main-frame load also
        /// updates the title and triggers favicon and auto-fill handling.
        /// </summary>
        private class PageFrameLoadDelegate : BaseWebFrameLoadDelegate
        {
            private readonly EmbeddedSafariWebBrowserPageViewController _page;

            public PageFrameLoadDelegate(EmbeddedSafariWebBrowserPageViewController page, bool ignoreCertificateErrors)
                : base(ignoreCertificateErrors, false)
            {
                _page = page;
            }

            public override void FailedProvisionalLoad(WebView webView, NSError error, WebFrame frame)
            {
                base.FailedProvisionalLoad(webView, error, frame);

                //Fix the case where you go to an invalid host. The web page doesn't close after a few second.
                //When going back the progress stays at 99%
                if (_page.FreEmbeddedWebBrowserPager != null)
                {
                    if (_page.FreEmbeddedWebBrowserPager.EmbeddedContainer != null)
                    {
                        _page.FreEmbeddedWebBrowserPager.EmbeddedContainer.IsProcessing = false;
                    }
                }
            }

            public override void FinishedLoad(WebView sender, WebFrame forFrame)
            {
                if (sender.MainFrame.IsSameWebFrameOrChild(forFrame))
                {
                    // As in FailedProvisionalLoad, the pager itself is null-checked here.
                    if (_page.FreEmbeddedWebBrowserPager != null && _page.FreEmbeddedWebBrowserPager.EmbeddedContainer != null)
                    {
                        if (_page.Connection.Web.UseWebPageTitle == DefaultBoolean.True)
                        {
                            // The title is read 250 ms after the load finishes and applied through
                            // ThreadManager. The webBrowser null check covers a page released
                            // during that wait.
                            Task.Delay(250).ContinueWith(task =>
                            {
                                ThreadManager.Invoke(() =>
                                {
                                    if (_page.webBrowser != null)
                                        _page.FreEmbeddedWebBrowserPager.EmbeddedContainer.Title = _page.webBrowser.MainFrameTitle;
                                }, false, false);
                            });
                        }

                        _page.FreEmbeddedWebBrowserPager.EmbeddedContainer.IsProcessing = false;
                        _page.webBrowser_WebNeedInputElements(null, EventArgs.Empty);
                    }
                }

                // Runs for every finished frame, not only the main one, and goes through the
                // notifying UrlString setter.
                _page.UrlString = sender.MainFrameUrl;
            }

            public override void StartedProvisionalLoad(WebView sender, WebFrame forFrame)
            {
                if (sender.MainFrame.IsSameWebFrameOrChild(forFrame))
                {
                    if (_page.FreEmbeddedWebBrowserPager != null && _page.FreEmbeddedWebBrowserPager.EmbeddedContainer != null)
                    {
                        _page.FreEmbeddedWebBrowserPager.EmbeddedContainer.IsProcessing = true;
                    }
                }
            }
        }

        /// <summary>
        /// Routes JavaScript alert, confirm and prompt panels to UIManager dialogs, and opens new
        /// windows and modal dialogs as new embedded browser tabs.
        /// </summary>
        private class Webkit_UIDelegate : WebUIDelegate
        {
	        public override WebView UICreateWebView(WebView sender, NSUrlRequest request)
	        {
		        return EmbeddedWebBrowserPageViewController_UICreateWebView();
	        }

            public override void UIRunJavaScriptAlertPanel(WebView sender, string message)
            {
	            UIManager.ShowMessage(message);
            }

            public override void UIRunJavaScriptAlertPanelMessage(WebView sender, string withMessage, WebFrame initiatedByFrame)
            {
	           UIManager.ShowMessage(withMessage);
            }

            public override bool UIRunJavaScriptConfirmPanel(WebView sender, string message)
            {
	            return UIManager.ShowOKCancelConfirmationMessage(message);
            }

	        public override bool UIRunJavaScriptConfirmationPanel(WebView sender, string withMessage, WebFrame initiatedByFrame)
	        {
		        return UIManager.ShowOKCancelConfirmationMessage(withMessage);
	        }

            public override string UIRunJavaScriptTextInputPanel(WebView sender, string prompt, string defaultText)
            {
	            return UIManager.ShowTextFieldDialog(prompt, defaultText, UIResources.lblValue + ":");
            }

	        public override string UIRunJavaScriptTextInputPanelWithFrame(WebView sender, string prompt, string defaultText, WebFrame initiatedByFrame)
	        {
		        return UIManager.ShowTextFieldDialog(prompt, defaultText, UIResources.lblValue + ":");
	        }

	        public override WebView UICreateModalDialog(WebView sender, NSUrlRequest request)
	        {
               return EmbeddedWebBrowserPageViewController_UICreateWebView();
            }

            public override void UIRunModal(WebView sender)
	        {
			    // When the WebView sits in an undocked container window, that window's controller
			    // starts its modal session before WebKit's default handling.
			    UndockedContainerWindowController controller = sender?.Window?.WindowController as UndockedContainerWindowController;
			    if (controller != null)
			    {
				    controller.StartModal();
			    }

                base.UIRunModal(sender);
	        }

            private WebView EmbeddedWebBrowserPageViewController_UICreateWebView()
            {
	            // Builds a web-browser connection that points at the custom-text file in the app
	            // data directory and opens it embedded in a new tab. It then returns that tab's
	            // WebView by casting down the result chain, and each cast throws if the opener
	            // returns another type.
	            var connection = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.WebBrowser, true);
	            connection.WebBrowserUrl = "file:///".PathCombine(OptionManager.Options.AppDataDirectoryWebBrowserCustomText);
	            connection.OpenEmbedded = true;
	            connection.Name = UIResources.lblNewTab;
			    connection.Web.UseWebPageTitle = DefaultBoolean.True;

	            return ((EmbeddedWebBrowserPagerViewController) ((EmbeddedContainerViewController) ((EmbeddedConnectionResult) WebBrowserConnector.OpenEmbeddedBrowser(connection, OpenConnectionMode.NewTab)).EmbeddedContainer).EmbeddedView).WebBrowser;
            }
        }
    }
}
