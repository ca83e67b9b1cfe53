/*
 * A view class registered with the Objective-C runtime for nib or storyboard loading, which adds
 * only the native-handle and coder constructors to BaseView.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("ConnectionRootView")]
	public class ConnectionRootView : BaseView, IFittedView
	{
		public ConnectionRootView (IntPtr handle) : base (handle)
		{
		}

        [Export ("initWithCoder:")]
        public ConnectionRootView (NSCoder coder) : base (coder)
        {
        }
    }
}
