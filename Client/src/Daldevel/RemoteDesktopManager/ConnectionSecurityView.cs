/*
 * Declares a Cocoa view registered with the Objective-C runtime; both constructors just pass their
 * arguments to BaseView.
 */
using System;

using Foundation;
using AppKit;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionSecurityView")]
    public class ConnectionSecurityView : BaseView
    {
        public ConnectionSecurityView (nint handle) : base (handle)
        {
        }

        /// <summary>
        /// Runs when the view is loaded from an archived interface file, such as a nib or
        /// storyboard.
        /// </summary>
        [Export("initWithCoder:")]
		public ConnectionSecurityView(NSCoder coder): base(coder)
		{
		}

		void InitializeControls() {
		}
    }
}
