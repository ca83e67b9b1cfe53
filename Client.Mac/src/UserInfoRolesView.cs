/*
 * A native view class registered as "UserInfoRolesView" so a nib can create it. Both constructors
 * only pass the native handle or decoder on to BaseView.
 */
using System;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("UserInfoRolesView")]
	public class UserInfoRolesView : BaseView
	{
		public UserInfoRolesView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public UserInfoRolesView(NSCoder coder) : base(coder)
		{
		}
	}
}
