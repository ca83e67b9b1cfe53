/*
 * Native view class for the Lucid waiting screen. It can be built from a handle or decoded from a
 * nib archive.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("LucidWaitingView")]
	public class LucidWaitingView : BaseView
	{
		public LucidWaitingView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public LucidWaitingView(NSCoder coder) : base(coder)
		{
		}
	}
}
