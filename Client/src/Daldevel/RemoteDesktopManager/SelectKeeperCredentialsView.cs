/*
 * Registers a BaseView subclass with the Objective-C runtime, adding only the handle and coder
 * constructors needed to create it natively.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SelectKeeperCredentialsView")]
	public class SelectKeeperCredentialsView : BaseView
	{
		public SelectKeeperCredentialsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectKeeperCredentialsView(NSCoder coder) : base(coder)
		{
		}
	}
}
