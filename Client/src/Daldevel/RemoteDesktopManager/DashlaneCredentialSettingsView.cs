/*
 * Declares a view class registered with the Objective-C runtime, built either from a native handle
 * or from a nib, with no outlets to release.
 */
using Client;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("DashlaneCredentialSettingsView")]
	public class DashlaneCredentialSettingsView : BaseView
	{
		public DashlaneCredentialSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public DashlaneCredentialSettingsView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
