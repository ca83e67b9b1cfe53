/*
 * A view class registered as "UserInfoView" for nib loading. Its constructors only forward the
 * native handle or decoder to BaseView.
 */
using System;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.StructEntities;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("UserInfoView")]
	public class UserInfoView : BaseView
	{
		public UserInfoView(IntPtr handle) : base(handle)
		{
		}
		[Export("initWithCoder:")]
		public UserInfoView(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Empty, because the class declares no outlets.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
		}
	}
}
