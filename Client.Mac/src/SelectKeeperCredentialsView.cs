/*
 * Registers the native view class used by the Keeper record selection nib, with only the handle
 * and coder constructors the runtime needs.
 */
using System;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SelectKeeperCredentialsView")]
    public class SelectKeeperCredentialsView : BaseView
    {
        public SelectKeeperCredentialsView(IntPtr handle) : base (handle)
        {              
        }       
        [Export ("initWithCoder:")]
        public SelectKeeperCredentialsView(NSCoder coder) : base (coder)
        {          
        }             
    }
}
