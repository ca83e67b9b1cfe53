/*
 * Backing view class registered with the Objective-C runtime as ChangePasswordView; both
 * constructors only pass through to BaseView, and it declares no outlets of its own.
 */
using System;

using AppKit;
using CoreGraphics;
using CoreImage;
using Foundation;

using Client;
using Client.Controls;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ChangePasswordView")]
	public class ChangePasswordView : BaseView
	{
		public ChangePasswordView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ChangePasswordView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
