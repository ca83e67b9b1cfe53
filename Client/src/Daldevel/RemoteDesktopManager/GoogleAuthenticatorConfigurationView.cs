/*
 * Registers a native view type for the authenticator configuration screen; it only forwards its
 * handle and coder constructors to BaseView and adds no outlets or behavior.
 */
using System;
using A = Dragon.fb13f0b0d7b55b9d17e04002318d0547;
using Dragon;
using Foundation;
using AppKit;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("GoogleAuthenticatorConfigurationView")]
	public class GoogleAuthenticatorConfigurationView : BaseView
	{
		public GoogleAuthenticatorConfigurationView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public GoogleAuthenticatorConfigurationView(NSCoder coder)
			: base(coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
