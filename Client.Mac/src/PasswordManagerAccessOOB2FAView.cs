/*
 * Native view for the out-of-band two-factor dialog. It adds only the handle and coder
 * constructors to the base view.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PasswordManagerAccessOOB2FAView")]
	public class PasswordManagerAccessOOB2FAView : Client.BaseView
	{
		#region Constructors

		public PasswordManagerAccessOOB2FAView(IntPtr handle) : base(handle)
		{ }

		[Export("initWithCoder:")]
		public PasswordManagerAccessOOB2FAView(NSCoder coder) : base(coder)
		{ }

		#endregion Constructors
	}
}
