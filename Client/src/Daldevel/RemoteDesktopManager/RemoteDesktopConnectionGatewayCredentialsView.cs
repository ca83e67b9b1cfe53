/*
 * Registers a view class for gateway credential settings with the Objective-C runtime; it can be
 * built from a native handle or unarchived from a nib.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RemoteDesktopConnectionGatewayCredentialsView")]
	public class RemoteDesktopConnectionGatewayCredentialsView : Client.BaseView
	{
        #region Constructors

        public RemoteDesktopConnectionGatewayCredentialsView (IntPtr handle) : base (handle)
		{
		}

        [Export("initWithCoder:")]
        public RemoteDesktopConnectionGatewayCredentialsView (NSCoder coder) : base (coder)
        {
        }

        #endregion

        private void ClearOutlets()
        {
        }
    }
}
