/*
 * Native view for the one-time password dialog, with only runtime constructors.
 */
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ViewOTPView")]
	public class ViewOTPView : Client.BaseView
	{
		public ViewOTPView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ViewOTPView(NSCoder coder) : base(coder)
		{
		}
	}
}
