/*
 * Registers a native view type for YubikeyConfigurationViewController's screen; it only forwards
 * its handle and coder constructors to BaseView.
 */
using System;
using A = Dragon.fb13f0b0d7b55b9d17e04002318d0547;
using Dragon;
using Foundation;
using AppKit;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("YubikeyConfigurationView")]
	public class YubikeyConfigurationView : BaseView
	{
		public YubikeyConfigurationView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public YubikeyConfigurationView(NSCoder coder)
			: base(coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
