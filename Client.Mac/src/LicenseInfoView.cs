using System;
using System.Linq;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager


{
    /// <summary>
    /// Registered under this name so a XIB or the Objective-C runtime can create it; the view adds
    /// no members of its own.
    /// </summary>
    [Register("LicenseInfoView")]
    public class LicenseInfoView : Client.BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public LicenseInfoView(IntPtr handle) : base(handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public LicenseInfoView(NSCoder coder) : base(coder)
        {
        }
        
        #endregion
    }
}
