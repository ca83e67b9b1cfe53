/*
 * Native view class for the offline password prompt. It can be built from a handle or decoded from
 * a nib archive.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("HubOfflinePasswordView")]
	public class HubOfflinePasswordView : BaseView
	{
		public HubOfflinePasswordView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public HubOfflinePasswordView(NSCoder coder) : base(coder)
		{
		}
	}
}
