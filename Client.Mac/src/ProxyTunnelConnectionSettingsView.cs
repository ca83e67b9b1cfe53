/*
 * Nib-backed AppKit view registered with the Objective-C runtime, which can be built from a native
 * handle or unarchived through initWithCoder:, and adds nothing to BaseView.
 */
using System;
using Client;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ProxyTunnelConnectionSettingsView")]
	public class ProxyTunnelConnectionSettingsView : BaseView
	{
		public ProxyTunnelConnectionSettingsView (IntPtr handle) : base (handle)
		{
		}

        [Export("initWithCoder:")]
        public ProxyTunnelConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Has no outlets to release, so it does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
        }
    }
}
