/*
 * Registers an empty view class for a nib to create, with handle and coder constructors. It has no
 * outlets, so ReleaseDesignerOutlets has nothing to release.
 */
using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("EmbeddedFtpNativeView")]
    public class EmbeddedFtpNativeView : Client.BaseView
    {
        public EmbeddedFtpNativeView(IntPtr handle) : base(handle)
        {
        }

#pragma warning disable 109
		[Export("initWithCoder:")]
		public EmbeddedFtpNativeView (NSCoder coder) : base (coder)
		{
		}
#pragma warning restore 109

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
