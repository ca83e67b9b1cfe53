/*
 * Cocoa view registered under an Objective-C name so a nib can create it; both constructors just
 * forward to BaseView.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedGoogleDriveView")]
    public class EmbeddedGoogleDriveView : BaseView
    {
        public EmbeddedGoogleDriveView (IntPtr handle) : base(handle)
        {
        }

		[Export("initWithCoder:")]
		public EmbeddedGoogleDriveView(NSCoder coder) : base(coder)
		{
		}
    }
}
