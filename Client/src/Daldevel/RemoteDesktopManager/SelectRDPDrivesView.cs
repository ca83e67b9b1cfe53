using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Root view of the folder picker; its content comes from the nib.
    /// </summary>
    [Register("SelectRDPDrivesView")]
    public class SelectRDPDrivesView : BaseView
    {
        // Called when created from unmanaged code
        public SelectRDPDrivesView(IntPtr handle) : base(handle)
        {  
			
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public SelectRDPDrivesView(NSCoder coder) : base(coder)
        {
        }	

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
