using System;
using AppKit;
using Core.Tasks;
using Foundation;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Root view for the VPN page; the VPN editor is placed into a box owned by the controller.
    /// </summary>
    [Register ("BatchEditGeneralVPNView")]
    public class BatchEditGeneralVPNView : BaseView
    {
	    #region Constructors

        // Called when created from unmanaged code
        public BatchEditGeneralVPNView (IntPtr handle) : base (handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public BatchEditGeneralVPNView (NSCoder coder) : base (coder)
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
