/*
 * Embeds one web page in a connection tab. The constructor derives the web settings from the
 * connection and prepares the URL, adding basic-authentication credentials when they apply. Setup
 * then opens a single page controller inside this controller's view. Connect, Disconnecting,
 * typing macros and focus are forwarded to that page while it exists, and Release releases it and
 * drops the reference.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using CoreGraphics;
using Foundation;
using Client;
using Core.Graphics;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedWebBrowserPagerView")]
    public class EmbeddedWebBrowserPagerView : BaseView
	{
        #region Constructors

		public EmbeddedWebBrowserPagerView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
        public EmbeddedWebBrowserPagerView(NSCoder coder) : base(coder)
		{
		}

        #endregion
    }

    [Register("EmbeddedWebBrowserPagerViewController")]
	public class EmbeddedWebBrowserPagerViewController : BaseEmbeddedViewController, IEmbeddedWebBrowserPagerViewController
    {
        #region Constructors

	    /// <summary>
	    /// URL setup has to happen here because Setup opens the page at whatever Url holds.
	    /// </summary>
	    public EmbeddedWebBrowserPagerViewController(EmbeddedConnectionResult embeddedConnectionResult, Connection connection) : base(embeddedConnectionResult, null)
	    {
	        this.connection = connection;
	        webConnection = connection.AsWebConnection();
	        SetupUrl(webConnection.WebBrowserUrl, webConnection);
	        ImageList = new Core.Graphics.ImageList();
	    }
	    #endregion

        #region Properties

        /// <summary>
        /// False when there are no web settings.
        /// </summary>
        public bool IgnoreCertificateErrors {
	        get { return WebConnection != null ? WebConnection.IgnoreCertificateErrors : false; }
        }

	    /// <summary>
	    /// Null before OpenNewTab has run and again after Release.
	    /// </summary>
	    public WebKit.WebView WebBrowser {
            get {
                return pageViewController == null ? null : pageViewController.WebBrowser;
            }
        }

        #endregion

        #region Variables
        private readonly IWebConnection webConnection;
        private Connection connection;
        /// <summary>
        /// The only page; each OpenNewTab call points this at the newest page.
        /// </summary>
        private EmbeddedSafariWebBrowserPageViewController pageViewController;
        /// <summary>
        /// Set by ProcessAction; null until the first action.
        /// </summary>
        private DateTime? lastActionTime;
        private string url;
        private ImageList imageList;

        #endregion

        protected virtual Connection Connection => connection;
        /// <summary>
        /// True when no action has been recorded or the last one was under 60 seconds ago. For
        /// example, an action 45 s ago gives true and one 75 s ago gives false.
        /// </summary>
        protected bool IsNotSubmitedExpired => lastActionTime == null ? true : (DateTime.Now - lastActionTime.Value).TotalSeconds < 60;
        protected string Url {
            get { return url; }
            set { url = value; }
        }

        protected virtual IWebConnection WebConnection => webConnection;

        private ImageList ImageList {
            get { return imageList; }
            set { imageList = value; }
        }

        #region Methods

        public override void Close()
        {
            base.Close();
        }

        /// <summary>
        /// Returns false when no page exists, and true once the page has been asked to connect.
        /// </summary>
        public override bool Connect()
        {
            if (pageViewController == null)
                return false;
            var result = pageViewController.Connect();
            return true;
        }

        public override void Disconnecting()
        {
            if (pageViewController != null)
                pageViewController.Disconnecting();
            base.Disconnecting();
        }

        public override void ExecuteTypingMacro()
        {
            if (pageViewController == null)
                return;
            pageViewController.ExecuteTypingMacro();
        }

        /// <summary>
        /// Registers the icon key with a null image in the shared ImageList, creates the page,
        /// sizes it to the current bounds and adds it as a subview.
        /// </summary>
        public EmbeddedWebBrowserPageViewController OpenNewTab(string pageUrl)
        {
            var iconName = ImageResources.SessionIESmall;
            ImageList.Images.Add(iconName, null);

            pageViewController = new EmbeddedSafariWebBrowserPageViewController(pageUrl, this, ImageList, Connection, WebConnection);

            pageViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            // The page takes the current bounds and then follows resizes through its mask.
            pageViewController.View.Frame = View.Bounds;
            View.AddSubview(pageViewController.View);

            return pageViewController;
        }

        public virtual void ProcessAction()
        {
            lastActionTime = DateTime.Now;
		}

        /// <summary>
        /// Closes the whole embedded container, not only this page.
        /// </summary>
        public void RemoveTab()
        {
            EmbeddedViewManager.Close(EmbeddedContainer);
        }

        /// <summary>
        /// AutoFill settings are resolved for the connection held before connectionToOpen replaces
        /// it. The page then opens at the URL prepared in the constructor.
        /// </summary>
        public override bool Setup(Connection connectionToOpen, OpenConnectionMode openConnectionMode)
        {
            WebBrowserManager.ResolveCustomAutoFillSettings(connection);

            connection = connectionToOpen;
            var page = OpenNewTab(url);

            return true;
        }

        /// <summary>
        /// If base refuses the release, the page is kept; otherwise it is released and the
        /// reference is cleared.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            pageViewController?.Release();
            pageViewController = null;
            return true;
        }
        #endregion

        #region Protected Methods
        protected override void DoFocusContent()
        {
            base.DoFocusContent();

            if (pageViewController == null)
                return;
            pageViewController.FocusContent();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Credentials are inserted only when the user name and password are both non-empty and the
        /// mode is BasicAuthentication. Otherwise Url stays exactly as passed. Always returns true.
        /// </summary>
        protected bool SetupUrl(string urlParameter, IWebConnection webConnectionInfo)
        {
            Url = urlParameter;

            if (webConnectionInfo != null) {
                if (!string.IsNullOrEmpty(webConnectionInfo.WebBrowserUserName)) {
                    if (!string.IsNullOrEmpty(webConnectionInfo.WebBrowserPassword) && webConnectionInfo.AuthenticationMode == WebBrowserAuthenticationMode.BasicAuthentication) {
                        Url = Kernel.WebBrowserService.InsertBasicAuthentication(Url, webConnectionInfo.WebBrowserUserName, webConnectionInfo.WebBrowserDomain, webConnectionInfo.WebBrowserPassword, webConnectionInfo.UrlEncodeBasicAuthentication);
                    }
                }
            }

            return true;
        }

        #endregion
    }

    [Register("EmbeddedSafariWebBrowserPageView")]
    public class EmbeddedSafariWebBrowserPageView : BaseView
    {
        #region Constructors

        public EmbeddedSafariWebBrowserPageView (IntPtr handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public EmbeddedSafariWebBrowserPageView (NSCoder coder) : base(coder)
        {
        }

        #endregion

        /// <summary>
        /// Set when the view is loaded from its nib; may be null.
        /// </summary>
        [Outlet]
        NSObject freWebBrowserToolBar { get; set; }

        #region Methods

        /// <summary>
        /// Disposes the toolbar object and clears the outlet; the null check makes a second call do
        /// nothing.
        /// </summary>
        private void DestroyView()
        {
            if (freWebBrowserToolBar != null)
            {
                freWebBrowserToolBar.Dispose();
                freWebBrowserToolBar = null;
            }
        }
        #endregion
    }
}
