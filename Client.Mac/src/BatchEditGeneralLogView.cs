using System;
using AppKit;
using Foundation;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Root view for the log page; it declares no outlets and so has no release method.
    /// </summary>
    [Register ("BatchEditGeneralLogView")]
    public class BatchEditGeneralLogView : BaseView
    {
	    #region Constructors

        // Called when created from unmanaged code
        public BatchEditGeneralLogView (IntPtr handle) : base (handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public BatchEditGeneralLogView (NSCoder coder) : base (coder)
        {
        }
        
		#endregion
	}
}
