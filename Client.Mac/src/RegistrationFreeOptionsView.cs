using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// View registered under this name so a XIB can instantiate it; it adds no behaviour beyond
    /// Client.BaseView and has no outlets to release.
    /// </summary>
    [Register("RegistrationFreeOptionsView")]
    public class RegistrationFreeOptionsView : Client.BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public RegistrationFreeOptionsView(IntPtr handle) : base(handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public RegistrationFreeOptionsView(NSCoder coder) : base(coder)
        {
        }
        
        #endregion

        void ReleaseDesignerOutlets()
        {
        }
    }
}
