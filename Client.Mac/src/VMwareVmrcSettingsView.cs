/*
 * Registered view for the VMware VMRC settings page, constructible from a native handle or when
 * decoded from a nib.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register (nameof(VMwareVmrcSettingsView))]
	public class VMwareVmrcSettingsView : Client.BaseView
	{
		public VMwareVmrcSettingsView (IntPtr handle) : base (handle) {}

		[Export ("initWithCoder:")]
		public VMwareVmrcSettingsView (NSCoder coder) : base (coder) {}
	}
}
