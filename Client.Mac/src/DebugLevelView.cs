/*
 * AppKit view for the debug-level screen, built by the Objective-C runtime from a native handle or
 * a coder; it adds nothing to BaseView and has no outlets to release.
 */
using System;

using Foundation;
using Client;
using AppKit;


namespace Daldevel.RemoteDesktopManager
{
    [Register ("DebugLevelView")]
	public class DebugLevelView : BaseView
	{
        #region Constructor

        public DebugLevelView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DebugLevelView (NSCoder coder) : base (coder)
		{
            
		}        

        #endregion

        void ReleaseDesignerOutlets()
        {
        }
    }
}
