/*
 * Shows the password generator help page in a dialog. Once the nib has loaded, it relabels the
 * host's OK button as a close button and hides Cancel, then loads HTML text from the manifest into
 * the web view outlet.
 */
using System;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("HelpPasswordGeneratorViewController")]
    public class HelpPasswordGeneratorViewController : BaseViewController
    {
        public HelpPasswordGeneratorViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public HelpPasswordGeneratorViewController(NSCoder coder) : base(coder)
        {
        }

        public HelpPasswordGeneratorViewController() : base(nameof(HelpPasswordGeneratorViewController), NSBundle.MainBundle)
        {
        }

        [Outlet]
        private WebView wvBrowser { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (wvBrowser != null)
            {
                wvBrowser.Dispose();
                wvBrowser = null;
            }
        }

        /// <summary>
        /// The cast throws if the loaded view is of another type.
        /// </summary>
        public HelpPasswordGeneratorView View
        {
            get { return (HelpPasswordGeneratorView)base.View; }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Without a dialog host the buttons are left alone, but the page is still loaded.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = UIResources.butClose;
                DialogHost.CancelButton.Hidden = true;
            }

            var html = ManifestManager.GetText("passwordgeneratorhelp.htm");

            // A null base URL leaves relative links in the page with nothing to resolve against.
            wvBrowser.MainFrame.LoadHtmlString(html, null);
        }
    }
}
