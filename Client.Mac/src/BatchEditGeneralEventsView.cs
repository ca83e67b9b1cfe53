using System;
using AppKit;
using Foundation;
using Core.Tasks;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Root view for the events page; the events editor is placed into a box owned by the
    /// controller.
    /// </summary>
    [Register("BatchEditGeneralEventsView")]
    public class BatchEditGeneralEventsView : BaseView
    {
	    #region Constructors

        // Called when created from unmanaged code
        public BatchEditGeneralEventsView (IntPtr handle) : base (handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public BatchEditGeneralEventsView (NSCoder coder) : base (coder)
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
