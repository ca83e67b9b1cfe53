/*
 * Registers a view class with the Objective-C runtime so a nib can create it; both constructors
 * only pass through to BaseView.
 */
using System;

namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.RegisterAttribute("CyberArkPSMConnectionSettingsView")]
	public class CyberArkPSMConnectionSettingsView : global::Client.BaseView
	{
		public CyberArkPSMConnectionSettingsView(IntPtr handle) : base(handle)
		{
		}

		[global::Foundation.ExportAttribute("initWithCoder:")]
		public CyberArkPSMConnectionSettingsView(global::Foundation.NSCoder coder) : base(coder)
		{
		}
	}
}
