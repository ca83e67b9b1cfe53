/*
 * Registers an empty view class under its Objective-C name, with the handle and coder constructors
 * the runtime needs to create it from a nib.
 */
using System;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SecretServerCredentialSettingsView")]
	public class SecretServerCredentialSettingsView : BaseView
	{
		public SecretServerCredentialSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SecretServerCredentialSettingsView(NSCoder coder) : base(coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
