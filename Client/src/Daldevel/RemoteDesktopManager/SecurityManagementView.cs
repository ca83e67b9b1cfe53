/*
 * Custom view registered as SecurityManagementView, offering only the native-handle and coder
 * constructors.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SecurityManagementView")]
	public partial class SecurityManagementView : BaseView
	{
		public SecurityManagementView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SecurityManagementView(NSCoder coder) : base(coder)
		{
		}
	}
}
