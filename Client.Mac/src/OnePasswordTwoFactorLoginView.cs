/*
 * Native AppKit view registered with the Objective-C runtime under its class name, with the
 * native-handle and initWithCoder: constructors that nib loading needs.
 */
using System;
using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("OnePasswordTwoFactorLoginView")]
	public class OnePasswordTwoFactorLoginView : BaseView
	{
		public OnePasswordTwoFactorLoginView(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public OnePasswordTwoFactorLoginView(NSCoder coder)
			: base(coder)
		{
		}
	}
}
