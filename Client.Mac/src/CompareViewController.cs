/*
 * Shows an HTML string in a web view inside a dialog with a header. The constructor stores the
 * HTML and an optional title. AwakeFromNib, which runs after the nib loads, sets the header image
 * and title. In a dialog host, it hides Cancel and relabels OK as Close, then loads the stored
 * HTML into the web view.
 */
using System;
using AppKit;
using Client;
using Core;
using Daldevel.Resources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CompareViewController")]
    public class CompareViewController : BaseViewController
    {
        private string _html;
        /// <summary>
        /// Default title, kept when the constructor gets a null or empty title.
        /// </summary>
        private string _title = UIResources.FrmCompare_WizardTitle;

        public CompareViewController(IntPtr handle) : base(handle)
        { }

        [Export("initWithCoder:")]
        public CompareViewController(NSCoder coder) : base(coder)
        { }

        public CompareViewController(string html, string title = null) : base("CompareViewController", NSBundle.MainBundle)
        {
            // Goes through the Html setter, so key-value change notifications fire even during
            // construction.
            Html = html;


            if (!string.IsNullOrEmpty(title))
            {
                _title = title;
            }
        }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private WebView webBrowser { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (webBrowser != null)
            {
                webBrowser.Dispose();
                webBrowser = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }

        [Export("html")]
        public string Html
        {
            get { return _html; }
            // Wrapping the assignment in change notifications makes the "html" key observable.
            set
            {
                WillChangeValue("html");
                _html = value;
                DidChangeValue("html");
            }
        }

        public new CompareView View => (CompareView)base.View; 

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            hvHeaderView.Image = ImageResources.RibbonCompareLarge;
            hvHeaderView.Title = _title;

            if (DialogHost != null)
            {
                DialogHost.CancelButton.Hidden = true;
                DialogHost.OKButton.Title = UIResources.butClose;
            }

            webBrowser.UIGetContextMenuItems = null;
            // With a null base URL, relative links in the HTML have no base to resolve against.
            // The HTML must be set before the nib awakes, because later changes to Html are not
            // reloaded here.
            webBrowser.MainFrame.LoadHtmlString(Html, null);
        }
    }
}
