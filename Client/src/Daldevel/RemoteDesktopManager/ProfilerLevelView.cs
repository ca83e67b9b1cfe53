/*
 * Registers the profiler level view with the Objective-C runtime; it adds nothing beyond BaseView.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ProfilerLevelView")]
	public class ProfilerLevelView : BaseView
	{
		public ProfilerLevelView(IntPtr handle) : base (handle) { }

		[Export ("initWithCoder:")] 
		public ProfilerLevelView(NSCoder coder) : base (coder) { }

	}
}
