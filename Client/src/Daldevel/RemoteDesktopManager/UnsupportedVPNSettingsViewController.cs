/*
 * Registers a view controller that the runtime, an archive or a direct call can create, and
 * exposes its root view typed as UnsupportedVPNSettingsView.
 */
using System;
using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("UnsupportedVPNSettingsViewController")]
	public class UnsupportedVPNSettingsViewController : BaseViewController
	{
		public UnsupportedVPNSettingsViewController (IntPtr handle) : base (handle)
		{
			
		}

        [Export ("initWithCoder:")]
        public UnsupportedVPNSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Hands BaseViewController a nib name matching the class and the main bundle.
        /// </summary>
        public UnsupportedVPNSettingsViewController() : base ("UnsupportedVPNSettingsViewController", NSBundle.MainBundle)
        {

        }

        /// <summary>
        /// Hides the base View, and the cast throws if the root view is another class.
        /// </summary>
        public new UnsupportedVPNSettingsView View
        {
            get { return (UnsupportedVPNSettingsView)base.View;  }
        }
	}
}
