/*
 * Declares a view class registered with the runtime so nibs can create it from a handle or a
 * coder.
 */
using Foundation;
using AppKit;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("WaykChallengeView")]
	public class WaykChallengeView : Client.BaseView
	{
		public WaykChallengeView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public WaykChallengeView (NSCoder coder) : base (coder)
		{
		}

	}
}
