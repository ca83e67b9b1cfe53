/*
 * Hosts one embedded web page for a web connection inside a session tab. The constructor reads the
 * connection's web settings and builds the start URL, adding basic-auth credentials when they
 * apply. Setup then resolves auto-fill settings, swaps in the connection to open and calls
 * OpenNewTab, which creates the Safari page controller, sizes it to fill this view and stores it
 * in _browserCtrl. Connect, Disconnecting, typing macros and focus are passed on to that page
 * controller, and each does nothing, or returns false, until Setup has created it. Release
 * releases the page and clears the reference.
 */
using System;
using AppKit;
using Client;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Frames.Embedded;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Foundation;
using WebKit;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedWebBrowserPagerViewController")]
    public class EmbeddedWebBrowserPagerViewController : BaseEmbeddedViewController, IEmbeddedWebBrowserPagerViewController
    {
        private readonly IWebConnection _webConnection;

        private Business.Connection _connection;

        private EmbeddedSafariWebBrowserPageViewController _browserCtrl;

        /// <summary>
        /// Time the submit action was called
        /// </summary>
        private DateTime? _fillActionTime;

        private string _url;

        private ImageList _images;

        public EmbeddedWebBrowserPagerViewController(EmbeddedConnectionResult embeddedConnectionResult, Business.Connection connection)
            :base(embeddedConnectionResult)
        {
            _connection = connection;
            // The web view of the connection is taken once here and is kept even after Setup
            // replaces _connection.
            _webConnection = connection.AsWebConnection();

            this.SetupUrl(_webConnection.WebBrowserUrl, _webConnection);
            this.ImageList = new Core.Graphics.ImageList();

        }

        /// <summary>
        /// False when there is no web connection.
        /// </summary>
        public bool IgnoreCertificateErrors => WebConnection != null ? WebConnection.IgnoreCertificateErrors : false;

        public WebView WebBrowser => _browserCtrl?.WebBrowser;

        protected virtual Business.Connection Connection => _connection;

        /// <summary>
        /// True when no fill action has been recorded, or when fewer than 60 seconds have passed
        /// since ProcessAction. For example, 59 seconds after the call it is still true, and at 60
        /// seconds it turns false. It uses the local clock, so a clock change shifts the window.
        /// </summary>
        protected bool IsNotSubmitedExpired => !_fillActionTime.HasValue || (DateTime.Now - _fillActionTime.Value).TotalSeconds < 60;

        protected string Url
        {
            get => _url;
            set => _url = value;
        }

        protected virtual IWebConnection WebConnection => _webConnection;

        private ImageList ImageList
        {
            get => _images;
            set => _images = value;
        }

        /// <summary>
        /// The pager's view, as the nib named after the controller (EmbeddedWebBrowserPagerView) holds it; the page
        /// views are added to it.
        /// </summary>
        public override void LoadView()
        {
            View = new EmbeddedWebBrowserPagerView(new CoreGraphics.CGRect(0, 0, 800, 600));
        }

        public override void Close()
        {
            base.Close();
        }

        public override bool Connect()
        {
            // Nothing to connect before Setup has opened the page, so false is returned.
            if (_browserCtrl == null)
                return false;

            _browserCtrl.Connect();

            return true;
        }

        public override void Disconnecting()
        {
            if (_browserCtrl != null)
            {
                _browserCtrl.Disconnecting();
            }

            base.Disconnecting();
        }

        public override void ExecuteTypingMacro()
        {
            if (_browserCtrl == null)
                return;

            _browserCtrl.ExecuteTypingMacro();
        }

        public EmbeddedWebBrowserPageViewController OpenNewTab(string pageUrl)
        {
            // Each call adds one more icon to the list shared with the page controller.
            this.ImageList.Images.Add(ImageResources.SessionIESmall);
            _browserCtrl = new EmbeddedSafariWebBrowserPageViewController(pageUrl, this, this.ImageList, this.Connection, this.WebConnection);
            _browserCtrl.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            // Sized to this view's bounds and set to resize with it, so the page fills the tab.
            _browserCtrl.View.Frame = this.View.Bounds;

            this.View.AddSubview(_browserCtrl.View);

            return _browserCtrl;
        }

        public virtual void ProcessAction()
        {
            // Starts the 60-second window that IsNotSubmitedExpired checks.
            _fillActionTime = DateTime.Now;
        }

        public void RemoveTab()
        {
            EmbeddedViewManager.Close(this.EmbeddedContainer);
        }

        public override bool Setup(Business.Connection connectionToOpen, OpenConnectionMode openConnectionMode)
        {
            // Runs on the connection given to the constructor, before it is replaced by
            // connectionToOpen below.
            WebBrowserManager.ResolveCustomAutoFillSettings(_connection);

            _connection = connectionToOpen;

            // Uses the URL built by SetupUrl in the constructor, not one taken from
            // connectionToOpen.
            var ctrl = this.OpenNewTab(_url);

            return true;
        }

        public override bool Release()
        {
            // If the base refuses to release, the page controller is kept as it is.
            if (!base.Release())
                return false;

            _browserCtrl?.Release();
            
            _browserCtrl = null;

            return true;
        }
        protected override void DoFocusContent()
        {
            base.DoFocusContent();

            if (_browserCtrl == null)
                return;

            _browserCtrl.FocusContent();
        }

        protected bool SetupUrl(string urlParameter, IWebConnection webConnectionInfo)
        {
            // The URL is kept unchanged unless there is a web connection, a non-empty user name, a
            // non-empty password and Basic authentication mode.
            _url = urlParameter;

            if (webConnectionInfo != null)
            {
                if (!String.IsNullOrEmpty(webConnectionInfo.WebBrowserUserName))
                {
                    if (!String.IsNullOrEmpty(webConnectionInfo.WebBrowserPassword) && webConnectionInfo.AuthenticationMode == WebBrowserAuthenticationMode.Basic)
                    {
                        _url = WebBrowserService.InsertBasicAuthentication(_url, webConnectionInfo.WebBrowserUserName, webConnectionInfo.WebBrowserDomain, webConnectionInfo.WebBrowserPassword, webConnectionInfo.UrlEncodeBasicAuthentication);
                    }
                }
            }
            // Always returns true, whichever branch was taken.
            return true;
        }
    }
}
