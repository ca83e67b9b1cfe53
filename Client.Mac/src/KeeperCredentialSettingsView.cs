/*
 * Registers the native view class behind the Keeper credential settings nib, supplying only the
 * two constructors the runtime uses to create it.
 */
using System;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("KeeperCredentialSettingsView")]
    public class KeeperCredentialSettingsView : BaseView
	{		
        public KeeperCredentialSettingsView(IntPtr handle) : base(handle)
		{        
		}

        [Export("initWithCoder:")]
        public KeeperCredentialSettingsView(NSCoder coder) : base(coder)
        {
           
		} 
	}		
}
