using System;
using AppKit;
using Foundation;
using CoreGraphics;
using System.Runtime;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Root view for the description and expiry page; it has no behaviour of its own.
    /// </summary>
    [Register ("BatchEditGeneralMoreView")]
    public class BatchEditGeneralMoreView : BaseView
    {
	    #region Constructors

        // Called when created from unmanaged code
        public BatchEditGeneralMoreView (IntPtr handle) : base (handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public BatchEditGeneralMoreView (NSCoder coder) : base (coder)
        {
        }
        
		#endregion

        /// <summary>
        /// Nothing to release here because this view declares no outlets.
        /// </summary>
        void ReleaseDesignerOutlets ()
        {
        }
	}
}
