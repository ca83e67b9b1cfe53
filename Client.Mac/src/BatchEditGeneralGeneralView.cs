using System;
using AppKit;
using CoreAnimation;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Root view for the general batch-edit page; it holds no logic of its own and only exists so
    /// the nib can instantiate a registered type.
    /// </summary>
    [Register("BatchEditGeneralGeneralView")]
    public class BatchEditGeneralGeneralView : BaseView
    {
	    #region Constructors

        // Called when created from unmanaged code
        public BatchEditGeneralGeneralView (IntPtr handle) : base (handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public BatchEditGeneralGeneralView (NSCoder coder) : base (coder)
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
