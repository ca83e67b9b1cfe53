/*
 * Runs one page of an embedded browser built on the legacy WebKit WebView inside a pager, sending
 * toolbar and button actions to that view. AwakeFromNib sets the view up, can register a proxy for
 * the starting host, installs the UI and frame-load delegates, then loads the starting Url. After
 * each main-frame load, the frame-load delegate clears the container's busy flag and can copy the
 * page title. It then calls webBrowser_FrameNavigated, which updates the toolbar and favicon and
 * fills the login either at once or after a one-shot timer. Disconnecting undoes the proxy
 * registration, and Release detaches the delegate, closes the view and disposes the timer and
 * outlet.
 */
using System;
using AppKit;
using Client.Controls;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Wrappers;
using Daldevel.RemoteDesktopManager.Frames.Embedded;
using Daldevel.RemoteDesktopManager.Frames.WebBrowsers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using WebKit;
using WebView = WebKit.WebView;
using System.Timers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The registered name is how the nib refers to this controller class.
    /// </summary>
    [Register("EmbeddedSafariWebBrowserPageViewController")]
    public class EmbeddedSafariWebBrowserPageViewController : EmbeddedWebBrowserPageViewController, Client.Interfaces.IWebBrowserToolbarController
    {
        /// <summary>
        /// Holds the nib-connected WebView; ReleaseDesignerOutlets disposes it and sets it to null.
        /// </summary>
        private WebKit.WebView m_webBrowser;

        /// <summary>
        /// The Outlet attribute lets nib loading assign the WebView through this property.
        /// </summary>
        [Outlet]
        private WebKit.WebView webBrowser { get => m_webBrowser; set => m_webBrowser = value; }

        /// <summary>
        /// Each Action selector name must match the connection in the nib, or the button stops
        /// calling its handler.
        /// </summary>
        [Action("butGoBack_Click:")]
        private void ButtonGoBackClick(NSObject sender)
        {
            GoBack();
        }

        [Action("butGoForward_Click:")]
        private void ButtonGoForwardClick(NSObject sender)
        {
            GoForward();
        }

        [Action("butNavigate_Click:")]
        private void ButtonNavigateClick(NSObject sender)
        {
            Navigate();
        }

        [Action("butReload_Click:")]
        private void ButtonReloadClick(NSObject sender)
        {
            RefreshPage();
        }

        /// <summary>
        /// Opens the shared download window, which does not depend on this page.
        /// </summary>
        [Action("butShowDownloadsClick:")]
        private void ButtonShowDownloadsClick(NSObject sender)
        {
            DownloadManager.SharedManager.ShowDownloadWindow();
        }

        /// <summary>
        /// Pressing Enter in the address field loads the toolbar's current Url, the same as the
        /// navigate button.
        /// </summary>
        [Action("stringURL_EnterPressed:")]
        private void StringUrlEnterPressed(NSObject sender)
        {
            this.Navigate();
        }

        /// <summary>
        /// Nulls the outlet after disposing it, so a second call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (webBrowser != null)
            {
                webBrowser.Dispose();
                webBrowser = null;
            }
        }

        /// <summary>
        /// Host of the starting Url, set only when a proxy is registered in AwakeFromNib; while it
        /// is null or empty, Disconnecting skips unregistering.
        /// </summary>
        private string m_wsHostFilter;

        private int m_wsPortFilter;

        /// <summary>
        /// One-shot timer that delays the auto-fill after a navigation when the connection asks for
        /// a delay.
        /// </summary>
        private readonly System.Timers.Timer m_timer = new System.Timers.Timer();

        /// <summary>
        /// The toolbar holds the displayed address and favicon; Navigate loads its Url rather than
        /// the starting Url.
        /// </summary>
        private readonly WebBrowserToolBar m_toolBar = new WebBrowserToolBar();

        public EmbeddedSafariWebBrowserPageViewController(string url, EmbeddedWebBrowserPagerViewController freEmbeddedWebBrowserPager, ImageList imlFavicon, Connection connection, IWebConnection webConnection) : base((StaticString.SafariWebBrowserPageViewController_Safari))
        {
            m_toolBar.Controller = this;
            this.Url = url;
            m_toolBar.Url = url;
            this.FreEmbeddedWebBrowserPager = freEmbeddedWebBrowserPager;
            this.ImageList = imlFavicon;
            // Uses the last slot of the favicon list as this page's icon; with an empty list the
            // index is -1.
            this.ImageIndex = (imlFavicon.Images.Count - 1);
            this.WebConnection = webConnection;
            this.Connection = connection;
            // With AutoReset off, each Start fires Elapsed only once.
            m_timer.AutoReset = false;
            // WebConnection is read here without a null check, so the constructor needs a non-null
            // webConnection; the interval is in milliseconds.
            m_timer.Interval = WebConnection.AutoFillDelay;
            m_timer.Elapsed += TimerOnElapsed;

            if (WebConnection != null && OptionManager.Options.WebBrowserScriptErrorsSuppressed)
            {
            }

            ResetStatus();
        }

        [Export("canGoBack")]
        public bool CanGoBack => webBrowser.CanGoBack();

        [Export("canGoForward")]
        public bool CanGoForward => webBrowser.CanGoForward();

        public new EmbeddedSafariWebBrowserPageView View => (EmbeddedSafariWebBrowserPageView)base.View;

        public WebKit.WebView WebBrowser => webBrowser;

        /// <summary>
        /// WillChangeValue and DidChangeValue tell key-value observers about the change; writing
        /// m_toolBar.Url directly sends no notice to observers.
        /// </summary>
        [Export("urlString")]
        public String UrlString { get => m_toolBar.Url; set { WillChangeValue(StaticString.UrlString); m_toolBar.Url = value; DidChangeValue(StaticString.UrlString); } }

        /// <summary>
        /// Runs once the nib outlets are connected, so webBrowser is available here.
        /// </summary>
        public override void AwakeFromNib()
        {
            // A proxy is registered only when it is enabled, a proxy URL is set and the starting
            // Url yields a host.
            if (Connection.Web.ProxyEnabled)
            {
                if (!String.IsNullOrEmpty(Connection.Web.ProxyUrl))
                {
                    m_wsHostFilter = String.Empty;
                    m_wsPortFilter = 0;

                    if (!String.IsNullOrEmpty(Url))
                    {
                        NSUrl nsUrl = new NSUrl(Url);
                        m_wsHostFilter = nsUrl.Host;
                        m_wsPortFilter = nsUrl.Port?.Int32Value ?? 0;
                    }
#pragma warning disable CS0618 // Type or member is obsolete
                    if (!String.IsNullOrEmpty(m_wsHostFilter))
                    {
                        // The same host, port and proxy values must reach UnregisterProxy in
                        // Disconnecting to undo this registration.
                        RDMUrlProtocol.RegisterProxy(m_wsHostFilter, m_wsPortFilter, Connection.Web.ProxyUrl, Connection.Web.ProxyPort);
                    }
#pragma warning restore CS0618 // Type or member is obsolete
                }
            }

            webBrowser.CustomUserAgent = StaticString.Embedded;
            webBrowser.Preferences.JavaEnabled = true;
            webBrowser.Preferences.JavaScriptEnabled = true;
            webBrowser.Preferences.PlugInsEnabled = true;
            webBrowser.UIDelegate = new CustomUIDelegate();
            webBrowser.PolicyDelegate = new BaseWebPolicyDelegate(true);
            // The pager's IgnoreCertificateErrors flag becomes the delegate's first constructor
            // argument; without a pager it is false.
            webBrowser.FrameLoadDelegate = new CustomFrameLoadDelegate(this, this.FreEmbeddedWebBrowserPager != null && this.FreEmbeddedWebBrowserPager.IgnoreCertificateErrors);
            webBrowser.Navigate(this.Url);  //Keep this here because awake from nib happen after view did load.

            // The base call comes after the WebView is set up and loading.
            base.AwakeFromNib();
        }

        /// <summary>
        /// Reports success at once; the page load has already begun in AwakeFromNib.
        /// </summary>
        public override bool Connect()
        {
            return true;
        }

        public override void Disconnecting()
        {
            // Unregisters only if AwakeFromNib registered a proxy, using the connection's current
            // proxy URL and port.
            if (!string.IsNullOrEmpty(m_wsHostFilter))
            {
#pragma warning disable CS0618 // Type or member is obsolete
                RDMUrlProtocol.UnregisterProxy(m_wsHostFilter, m_wsPortFilter, Connection.Web.ProxyUrl, Connection.Web.ProxyPort);
#pragma warning restore CS0618 // Type or member is obsolete
            }
        }

        /// <summary>
        /// WebBrowserManager fills the page's login fields; submited reports whether the form was
        /// sent.
        /// </summary>
        public void FillAutoLogin(bool alreadySubmitedValue, out bool submited)
        {
            WebBrowserManager.FillAutoLogin(webBrowser, this.WebConnection, alreadySubmitedValue, out submited);
        }

        public override void FocusContent()
        {
            base.FocusContent();

            //HACK - try fix a bug where safari could not be focus when switching perspective back but it still looked like it has focus.
            try
            {
                // Runs on the UI thread and checks for a view and window first, because a page
                // that is not in a window cannot take focus; any exception is ignored.
                Kernel.UIService.Invoke(() =>
                {
                    if (this.View != null && this.View.Window != null)
                    {
                        this.View.Window.MakeFirstResponder(webBrowser);
                    }
                });
            }
            catch
            {

            }
        }

        public void GoBack()
        {
            bool ret = this.webBrowser.GoBack();
        }

        public void GoForward()
        {
            bool ret = this.webBrowser.GoForward();
        }

        public void Navigate()
        {
            webBrowser.Navigate(m_toolBar.Url);
        }

        /// <summary>
        /// Goes back to the address the page was opened with.
        /// </summary>
        public void NavigateHome()
        {
            webBrowser.Navigate(this.Url);
        }

        // The legacy web view offers no find bar and no zoom here.
        public bool CanFind => false;

        public void Find()
        {
        }

        public void Zoom(double factor)
        {
        }

        /// <summary>
        /// Reloads the current page, with this controller as the sender.
        /// </summary>
        public void RefreshPage()
        {
            webBrowser.Reload(this);
        }

        public void Stop()
        {

        }

        public override bool Release()
        {
            // If the base refuses to release, nothing here is torn down and false is returned.
            if (!base.Release())
            {
                return false;
            }

            if (this.webBrowser != null)
            {
                // Clears the frame-load delegate before Close so later load callbacks no longer
                // reach this controller.
                this.webBrowser.FrameLoadDelegate = null;
                this.webBrowser.Close();
            }

            // Disposing the timer stops any pending delayed auto-fill.
            m_timer?.Dispose();
            ReleaseDesignerOutlets();

            return true;
        }

        protected override void ResetStatus()
        {

        }

        /// <summary>
        /// Records the submit flag and time only when a form was sent; SubmitedTimeoutExpired uses
        /// that time to hold off repeat fills.
        /// </summary>
        private void TryFillAutoLogin()
        {
            bool submited;
            this.FillAutoLogin(AlreadySubmited, out submited);
            if (submited)
            {
                this.AlreadySubmited = true;
                this.SubmitedDate = DateTime.Now;
            }
        }

        /// <summary>
        /// A System.Timers timer raises Elapsed on a worker thread, so the fill is passed to
        /// ThreadManager.Invoke instead of touching the WebView here.
        /// </summary>
        private void TimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            if (sender is System.Timers.Timer timer)
            {
                timer.Stop();
                ThreadManager.Invoke(() => { TryFillAutoLogin(); }, false, false);
            }
        }

        private void SetUrl(string url)
        {
            this.Url = url;
            m_toolBar.Url = url;
        }

        /// <summary>
        /// Called from FinishedLoad with a null sender after the main frame loads; it skips
        /// everything while the main frame has no URL.
        /// </summary>
        private void webBrowser_FrameNavigated(object sender, EventArgs e)
        {
            if (webBrowser.MainFrameUrl == null)
            {
                return;
            }

            // Writes the toolbar directly, so no change notice is sent here; FinishedLoad sets
            // UrlString afterwards.
            m_toolBar.Url = webBrowser.MainFrameUrl;
            this.ResetStatus();
            // Uses the toolbar favicon as is when it is already an Image, otherwise converts it
            // through NSImage.
            ImageList.Images[ImageIndex] = m_toolBar.Favicon as Daldevel.Drawing.Image ?? m_toolBar.Favicon.ToNSImage().ToImage();
            // With ResubmitTimeout 0 the timeout always counts as expired, but the inner test
            // allows only the first fill. With 30 and a submit 10 s ago the fill is skipped, and
            // after 31 s it runs again.
            if (WebConnection.AutoFillLogin && this.SubmitedTimeoutExpired)
            {
                if (!AlreadySubmited || WebConnection.ResubmitTimeout > 0)
                {
                    if (WebConnection != null && WebConnection.EnableAutoFillDelay)
                    {
                        // Stopping before Start restarts the countdown, so quick successive loads
                        // give one fill after the last load.
                        m_timer.Stop();
                        m_timer.Start();
                    }
                    else
                    {
                        TryFillAutoLogin();
                    }
                }
            }
        }

        #region Private Classes

        /// <summary>
        /// Maps WebView load events to the pager container's busy flag, the page title and the
        /// controller's post-load handling.
        /// </summary>
        private sealed class CustomFrameLoadDelegate : BaseWebFrameLoadDelegate
        {
            private readonly EmbeddedSafariWebBrowserPageViewController m_controller;
            public CustomFrameLoadDelegate(EmbeddedSafariWebBrowserPageViewController controller, bool autoHook) : base(autoHook, false)
            {
                this.m_controller = controller;
            }

            /// <summary>
            /// A failed start clears the busy flag that StartedProvisionalLoad set, so the
            /// container does not stay busy.
            /// </summary>
            public override void FailedProvisionalLoad(WebView webView, NSError error, WebFrame frame)
            {
                base.FailedProvisionalLoad(webView, error, frame);

                if (m_controller.FreEmbeddedWebBrowserPager?.EmbeddedContainer != null)
                {
                    m_controller.FreEmbeddedWebBrowserPager.EmbeddedContainer.IsProcessing = false;
                }
            }

            public override void FinishedLoad(WebView sender, WebFrame forFrame)
            {
                // Reacts only to frames that IsSameWebFrameOrChild accepts for the main frame.
                if (sender.MainFrame.IsSameWebFrameOrChild(forFrame))
                {
                    if (this.m_controller.FreEmbeddedWebBrowserPager?.EmbeddedContainer != null)
                    {
                        if (m_controller.Connection.Web.UseWebPageTitle == DefaultBoolean.True)
                        {
                            // Reads the title 250 ms later on the UI thread and checks webBrowser
                            // first, because Release may have nulled it in the meantime.
                            System.Threading.Tasks.Task.Delay(250).ContinueWith(t =>
                            {
                                ThreadManager.Invoke(() =>
                                {
                                    if (this.m_controller.webBrowser != null)
                                    {
                                        this.m_controller.FreEmbeddedWebBrowserPager.EmbeddedContainer.Title = this.m_controller.webBrowser.MainFrameTitle;
                                    }
                                }, false, false);
                            });
                        }

                        this.m_controller.FreEmbeddedWebBrowserPager.EmbeddedContainer.IsProcessing = false;
                        m_controller.webBrowser_FrameNavigated(null, EventArgs.Empty);
                    }
                }

                // Runs for every finished frame, and goes through UrlString so observers see the
                // new address.
                this.m_controller.UrlString = sender.MainFrameUrl;
            }

            public override void StartedProvisionalLoad(WebView sender, WebFrame forFrame)
            {
                // Sets the busy flag that FinishedLoad or FailedProvisionalLoad clears again.
                if (sender.MainFrame.IsSameWebFrameOrChild(forFrame))
                {
                    if (this.m_controller.FreEmbeddedWebBrowserPager?.EmbeddedContainer != null)
                    {
                        this.m_controller.FreEmbeddedWebBrowserPager.EmbeddedContainer.IsProcessing = true;
                    }
                }
            }
        }

        /// <summary>
        /// Opens new windows as embedded tabs and shows JavaScript dialogs with the application's
        /// own message boxes.
        /// </summary>
        private class CustomUIDelegate : WebKit.WebUIDelegate
        {
            /// <summary>
            /// Modal dialogs and new windows both open a new embedded tab, and WebKit loads the
            /// request into the WebView returned.
            /// </summary>
            public override WebView UICreateModalDialog(WebView sender, NSUrlRequest request)
            {
                return CreateWindowInternal();
            }

            public override WebView UICreateWebView(WebView sender, NSUrlRequest request)
            {
                return CreateWindowInternal();
            }

            public override void UIRunJavaScriptAlertPanel(WebView sender, string message)
            {
                #pragma warning disable CS0618 // Type or member is obsolete
                UIManager.ShowMessage(message);
                #pragma warning restore CS0618 // Type or member is obsolete
            }

            public override void UIRunJavaScriptAlertPanelMessage(WebView sender, string withMessage, WebFrame initiatedByFrame)
            {
                #pragma warning disable CS0618 // Type or member is obsolete
                UIManager.ShowMessage(withMessage);
                #pragma warning restore CS0618 // Type or member is obsolete
            }

            /// <summary>
            /// The confirmation result is true when the user chooses OK.
            /// </summary>
            public override bool UIRunJavaScriptConfirmPanel(WebView sender, string message)
            {
                #pragma warning disable CS0618 // Type or member is obsolete
                return UIManager.ShowOKCancelConfirmationMessage(message);
                #pragma warning restore CS0618 // Type or member is obsolete
            }

            public override bool UIRunJavaScriptConfirmationPanel(WebView sender, string withMessage, WebFrame initiatedByFrame)
            {
                #pragma warning disable CS0618 // Type or member is obsolete
                return UIManager.ShowOKCancelConfirmationMessage(withMessage);
                #pragma warning restore CS0618 // Type or member is obsolete
            }

            /// <summary>
            /// Returns the text the user enters in a dialog labelled with the value caption.
            /// </summary>
            public override string UIRunJavaScriptTextInputPanel(WebView sender, string prompt, string defaultText)
            {
                #pragma warning disable CS0618 // Type or member is obsolete
                return UIManager.ShowTextFieldDialog(prompt, defaultText, UIResources.lblValue + ": ");
                #pragma warning restore CS0618 // Type or member is obsolete
            }

            public override string UIRunJavaScriptTextInputPanelWithFrame(WebView sender, string prompt, string defaultText, WebFrame initiatedByFrame)
            {
                #pragma warning disable CS0618 // Type or member is obsolete
                return UIManager.ShowTextFieldDialog(prompt, defaultText, UIResources.lblValue + ": ");
                #pragma warning restore CS0618 // Type or member is obsolete
            }

            public override void UIRunModal(WebView sender)
            {
                // When the page sits in an undocked window, that window is made modal before the
                // base handling.
                UndockedContainerWindowController controller = sender?.Window?.WindowController as UndockedContainerWindowController;

                if (controller != null)
                {
                    controller.StartModal();
                }

                base.UIRunModal(sender);
            }


            private WebKit.WebView CreateWindowInternal()
            {
                // Builds a web connection on the fly that starts at about:blank, opens embedded
                // and takes its tab title from the page.
                var undockedConnection = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.WebBrowser, true);
                undockedConnection.WebBrowserUrl = "about:blank";
                undockedConnection.OpenEmbedded = true;
                undockedConnection.Name = UIResources.lblNewTab;
                undockedConnection.Web.UseWebPageTitle = DefaultBoolean.True;

                ConnectionResult baseResult = WebBrowserConnector.OpenEmbeddedBrowser(undockedConnection, OpenConnectionMode.NewTab | OpenConnectionMode.Embedded);
                // Unwraps the new tab down to its WebView; if any result is of another type, the
                // casts throw InvalidCastException.
                return ((EmbeddedWebBrowserPagerViewController)((EmbeddedContainerViewController)((EmbeddedConnectionResult)baseResult).EmbeddedContainer).EmbeddedView).WebBrowser;
            }
        }
        #endregion
    }
}
