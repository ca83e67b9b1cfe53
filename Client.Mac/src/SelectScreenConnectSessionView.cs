using System;

using Foundation;
using AppKit;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// View for choosing a remote support session; it has no outlets or behaviour of its own.
    /// </summary>
    [Register("SelectScreenConnectSessionView")]
    public class SelectScreenConnectSessionView : BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public SelectScreenConnectSessionView(IntPtr handle) : base(handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public SelectScreenConnectSessionView(NSCoder coder) : base(coder)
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
