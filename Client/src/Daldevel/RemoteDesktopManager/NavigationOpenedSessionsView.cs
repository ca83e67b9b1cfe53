/*
 * Registers a view class with the Objective-C runtime under its own name, giving the constructors
 * AppKit uses to wrap a native instance or load one from an archive.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("NavigationOpenedSessionsView")]
	public class NavigationOpenedSessionsView : Client.BaseView
	{
		public NavigationOpenedSessionsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public NavigationOpenedSessionsView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
