/*
 * Provides the view type that BatchEditGeneralSecurityViewController casts its View to. It is
 * registered with the Objective-C runtime and only forwards the native-handle and NSCoder
 * constructors to Client.BaseView.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("BatchEditGeneralSecurityView")]
	public class BatchEditGeneralSecurityView : Client.BaseView
	{
		#region Constructors

		public BatchEditGeneralSecurityView(IntPtr handle) : base (handle)
		{
		}
		[Export("initWithCoder:")]
		public BatchEditGeneralSecurityView(NSCoder coder) : base (coder)
		{
		}

		#endregion
	}
}
