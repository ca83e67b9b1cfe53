/*
 * Shows a dialog telling the user to download the free edition, with three actions: close, open
 * the free-download page, or enter an Enterprise serial. Every action ends by closing the host
 * dialog when there is one. The host's own buttons are reduced to a single Close button once the
 * NIB has loaded.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DownloadFreeEditionMessageViewController")]
    public class DownloadFreeEditionMessageViewController : BaseViewController
    {
        #region Variables

        /// <summary>
        /// Filled by the registration dialog through an out argument when the Enterprise serial
        /// action runs, and read back through IsEnterprise.
        /// </summary>
        private Boolean _isEnterprise;

        #endregion

        #region Constructors

        // Called when created from unmanaged code
        public DownloadFreeEditionMessageViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public DownloadFreeEditionMessageViewController(NSCoder coder) : base(coder)
        {
        }

	    // Call to load from the XIB/NIB file
	    public DownloadFreeEditionMessageViewController()
		    : base("DownloadFreeEditionMessageViewController", NSBundle.MainBundle)
	    {
	    }

	    #endregion

        #region Public Properties

        /// <summary>
        /// Exported so the XIB can bind an image view to the application's large logo, converted to
        /// an NSImage.
        /// </summary>
        [Export("applicationLogo")]
        public NSImage ApplicationLogo => ApplicationManager.Descriptor.ApplicationLarge.ToNSImage();

        public new DownloadFreeEditionMessageView View => (DownloadFreeEditionMessageView)base.View;

        public Boolean IsEnterprise
	    {
		    get { return _isEnterprise; }
            private set { _isEnterprise = value; }
	    }

        #endregion

        #region Overrides

        public override void AwakeFromNib()
        {
	        base.AwakeFromNib();

            // The dialog host may be absent, so each use of it is guarded.
            if (DialogHost != null)
            {
				// Only one exit button is wanted: cancel is hidden and OK is relabelled to Close.
				DialogHost.CancelButton.Hidden = true;
				DialogHost.OKButton.Title = UIResources.butClose;
            }
        }

        #endregion

        #region Actions
        
        [Action ("butCloseApplication:")]
        private void Close(NSObject sender)
        {
            if (DialogHost != null)
            {
                DialogHost.Close();
            }
        }

        [Action("butDownloadFreeEditionClick:")]
        private void DownloadFreeEdition(NSObject sender)
        {
            // Opens the free-edition download address in the browser, then dismisses this message.
            var browserResult = Kernel.WebBrowserService.OpenBrowser(ApplicationManager.Descriptor.WebSiteDownloadFree);

            if (DialogHost != null)
            {
                DialogHost.Close();
            }
        }

        [Action("butEnterEnterpriseEditionSerialClick:")]
        private void EnterEnterpriseEditionSerialClick(NSObject sender)
        {
            // Writes the registration outcome straight into _isEnterprise before the dialog is
            // closed.
            var result = Kernel.UIService.ShowRegistrationOption(out _isEnterprise);

            if (DialogHost != null)
            {
                DialogHost.Close();
            }
        }

        #endregion

        void ReleaseDesignerOutlets()
        {
        }
    }
}
