/*
 * Registers the view class for the Pleasant Password Server account settings so a nib can create
 * it through either constructor.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PleasantPasswordServerMyAccountSettingsView")]
	public class PleasantPasswordServerMyAccountSettingsView : BaseView
	{
		public PleasantPasswordServerMyAccountSettingsView(IntPtr handle)
				: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PleasantPasswordServerMyAccountSettingsView(NSCoder coder)
				: base(coder)
		{
		}
	}
}
