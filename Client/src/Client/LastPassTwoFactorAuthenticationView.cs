/*
 * Native AppKit view type registered under its class name, built either from an existing native
 * handle or when decoded from an interface archive.
 */
using System;

using Foundation;
using AppKit;

namespace Client
{
	[Register("LastPassTwoFactorAuthenticationView")]
	public class LastPassTwoFactorAuthenticationView : BaseView
    {
		public LastPassTwoFactorAuthenticationView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public LastPassTwoFactorAuthenticationView (NSCoder coder) : base (coder)
		{
		}
	}
}
