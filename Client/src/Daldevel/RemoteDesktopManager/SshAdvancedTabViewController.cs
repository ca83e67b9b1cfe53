/*
 * Settings controller for the SSH advanced tab. The descriptor constructor passes the connection
 * type descriptor, a nib name and the main bundle to BaseSettingsViewController, and the other two
 * constructors serve native and coder creation. It exposes a typed view and an exported arguments
 * label.
 */
using System;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SshAdvancedTabViewController")]
	public class SshAdvancedTabViewController : BaseSettingsViewController
	{
		public SshAdvancedTabViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SshAdvancedTabViewController (NSCoder coder) : base (coder)
		{
		}

        public SshAdvancedTabViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(59855), NSBundle.MainBundle)
        {

        }

        /// <summary>
        /// Throws InvalidCastException if the loaded view is not an SshAdvancedTabView.
        /// </summary>
        public new SshAdvancedTabView View
        {
            get { return (SshAdvancedTabView)base.View; }
        }

        /// <summary>
        /// Exported for bindings; appends a colon to the localized text, so a resource value X
        /// shows as "X:".
        /// </summary>
        [Export ("lblArguments")]
        public string LblArguments
        {
            get { return UIResources.lblArguments + ":"; }
        }
    }
}
