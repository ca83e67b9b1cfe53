/*
 * Mac view class registered with Objective-C for nib loading, adding nothing to BaseView beyond
 * its two constructors.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("EmbeddedRemoteTasksView")]
	public class EmbeddedRemoteTasksView : BaseView
	{
		public EmbeddedRemoteTasksView (IntPtr handle) : base (handle)
		{
		}

        [Export("initWithCoder:")]
		public EmbeddedRemoteTasksView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
