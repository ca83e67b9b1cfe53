/*
 * Registers the native view class behind the Tunnelblick VPN settings nib, adding just the
 * runtime's two construction paths.
 */
using System;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("TunnelblickVPNSettingsView")]
    public class TunnelblickVPNSettingsView : BaseView
	{		
		public TunnelblickVPNSettingsView(IntPtr handle) : base(handle)
		{        
		}

        [Export("initWithCoder:")]
        public TunnelblickVPNSettingsView(NSCoder coder) : base(coder)
        {
           
        } 
	}		
}
