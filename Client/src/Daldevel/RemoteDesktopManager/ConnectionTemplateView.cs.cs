/*
 * Declares the view class registered with the Objective-C runtime as ConnectionTemplateView,
 * adding nothing to Client.BaseView beyond the two native-creation constructors.
 */
using AppKit;
using ObjCRuntime;
using Foundation;
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	#region Generated
	[Register ("ConnectionTemplateView")]
	public class ConnectionTemplateView : Client.BaseView
	{
		public ConnectionTemplateView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ConnectionTemplateView (NSCoder coder) : base (coder)
		{
		}
	}
	#endregion
}
