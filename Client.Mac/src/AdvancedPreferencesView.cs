/*
 * Plain Cocoa view registered as AdvancedPreferencesView, adding only the two constructors native
 * code and nib loading use and an empty outlet cleanup.
 */
using System;
using AppKit;
using Foundation;
namespace Daldevel.RemoteDesktopManager
{
	[Register("AdvancedPreferencesView")]
	public partial class AdvancedPreferencesView : Client.BaseView
	{

		[Export("initWithCoder:")]
		public AdvancedPreferencesView(Foundation.NSCoder coder) : base(coder)
		{

		}

		public AdvancedPreferencesView(IntPtr handle)
			: base(handle)
		{
		}


		private void ReleaseDesignerOutlets()
		{

		}
	}
}
