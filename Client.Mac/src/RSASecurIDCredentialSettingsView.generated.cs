/*
 * Registers a view class with the Objective-C runtime so a nib can create it; both constructors
 * only pass through to BaseView.
 */
using System;

namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.RegisterAttribute("RSASecurIDCredentialSettingsView")]
	public class RSASecurIDCredentialSettingsView : global::Client.BaseView
	{
		public RSASecurIDCredentialSettingsView(IntPtr handle) : base(handle)
		{
		}

		[global::Foundation.ExportAttribute("initWithCoder:")]
		public RSASecurIDCredentialSettingsView(global::Foundation.NSCoder coder) : base(coder)
		{
		}
	}
}
