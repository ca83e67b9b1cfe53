using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// View registered for the free upgrade period over XIB; it adds nothing to Client.BaseView and
    /// has no outlets to release.
    /// </summary>
    [Register("FreeUpgradePeriodOverMessageView")]
    public class FreeUpgradePeriodOverMessageView : Client.BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public FreeUpgradePeriodOverMessageView(IntPtr handle) : base(handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public FreeUpgradePeriodOverMessageView(NSCoder coder) : base(coder)
        {
        }

        #endregion

        void ReleaseDesignerOutlets()
        {
        }
    }
}
