/*
 * Declares the managed wrapper for the close-connection comment view, registered under its
 * Objective-C name, with just the two constructors the runtime uses to wrap or unarchive the
 * native view.
 */
#region

using System;
using Client;
using Foundation;

#endregion

// @formatter:off
namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionLogCloseConnectionCommentView")]
    public class ConnectionLogCloseConnectionCommentView : BaseView
    {
        #region Constructors
        
        public ConnectionLogCloseConnectionCommentView (IntPtr handle) : base (handle) {}

		[Export("initWithCoder:")]
		public ConnectionLogCloseConnectionCommentView(NSCoder coder) : base(coder) {}

        #endregion
        
        #region Properties

        private void DisposeManagedPropertyBinding()
        {
        }

		#endregion
	}
}
