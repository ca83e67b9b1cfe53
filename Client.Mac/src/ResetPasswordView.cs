/*
 * Registers an empty view class for the reset-password nib, with handle and coder constructors.
 * Its ReleaseDesignerOutlets releases nothing.
 */
using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ResetPasswordView")]
	public class ResetPasswordView : Client.BaseView
	{
        public ResetPasswordView (IntPtr handle) : base (handle)
		{
		}

#pragma warning disable 109
		[Export("initWithCoder:")]
		public ResetPasswordView (NSCoder coder) : base (coder)
		{
		}
#pragma warning restore 109

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
