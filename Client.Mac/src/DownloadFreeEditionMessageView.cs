using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// View registered for the free edition prompt XIB; it adds nothing to Client.BaseView and has
    /// no outlets to release.
    /// </summary>
    [Register("DownloadFreeEditionMessageView")]
    public class DownloadFreeEditionMessageView : Client.BaseView
    {
        #region Constructors

        // Called when created from unmanaged code
        public DownloadFreeEditionMessageView(IntPtr handle) : base(handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public DownloadFreeEditionMessageView(NSCoder coder) : base(coder)
        {
        }

        #endregion

        void ReleaseDesignerOutlets()
        {
        }
    }
}
