/*
 * Plain Cocoa view registered as SecurityPreferencesView, adding only the constructors for native
 * and nib creation and an empty outlet cleanup.
 */
using System;
using Foundation;
namespace Daldevel.RemoteDesktopManager
{
	[Register("SecurityPreferencesView")]
	public partial class SecurityPreferencesView : Client.BaseView
	{

		[Export("initWithCoder:")]
		public SecurityPreferencesView(Foundation.NSCoder coder) : base(coder)
		{

		}

		public SecurityPreferencesView(IntPtr handle)
			: base(handle)
		{
		}


		private void ReleaseDesignerOutlets()
		{

		}
	}
}
