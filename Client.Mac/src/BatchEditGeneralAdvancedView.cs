using System;
using AppKit;
using Foundation;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Root view for the advanced page; it has no outlets or behaviour of its own.
    /// </summary>
    [Register ("BatchEditGeneralAdvancedView")]
    public class BatchEditGeneralAdvancedView : BaseView
    {
	    #region Constructors

        // Called when created from unmanaged code
        public BatchEditGeneralAdvancedView (IntPtr handle) : base (handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public BatchEditGeneralAdvancedView (NSCoder coder) : base (coder)
        {
        }
        
		#endregion
	}
}
