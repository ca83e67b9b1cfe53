using System;

using Foundation;
using AppKit;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// View for the remote support login page; it declares no outlets of its own.
    /// </summary>
    [Register("ScreenConnectLoginView")]
    public class ScreenConnectLoginView : BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public ScreenConnectLoginView(IntPtr handle) : base(handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public ScreenConnectLoginView(NSCoder coder) : base(coder)
        {
        }

        #endregion

        /// <summary>
        /// No outlets are declared here, so there is nothing to release.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
        }
    }
}
