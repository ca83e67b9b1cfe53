/*
 * Empty view class registered with the Objective-C runtime under its own name, so a nib can create
 * it through either native constructor.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.DotNet;

using Foundation;

using System;



namespace Daldevel.RemoteDesktopManager
{
	[RegisterAttribute("PasswordManagerAccess2FAView")]
	public class PasswordManagerAccess2FAView : BaseView
	{
		public PasswordManagerAccess2FAView(IntPtr handle) : base(handle)
		{
		}

		[ExportAttribute("initWithCoder:")]
		public PasswordManagerAccess2FAView(NSCoder coder) : base(coder)
		{
		}
	}
}
