/*
 * Registers a view class with the Objective-C runtime so a nib can create it; both constructors
 * only pass through to BaseView.
 */
using System;

namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.RegisterAttribute("RSASecurIDMyAccountSettingsView")]
	public class RSASecurIDMyAccountSettingsView : global::Client.BaseView
	{
		public RSASecurIDMyAccountSettingsView(IntPtr handle) : base(handle)
		{
		}

		[global::Foundation.ExportAttribute("initWithCoder:")]
		public RSASecurIDMyAccountSettingsView(global::Foundation.NSCoder coder) : base(coder)
		{
		}
	}
}
