/*
 * Nib-backed view for the Bitwarden account settings dialog; it only supplies the native-handle
 * and decoding constructors that AppKit needs to create it.
 */
using AppKit;
using Foundation;
using System;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("BitWardenMyAccountSettingsView")]
	public partial class BitWardenMyAccountSettingsView : Client.BaseView
	{
		public BitWardenMyAccountSettingsView (IntPtr handle) : base (handle)
		{
			
		}

		[Export ("initWithCoder:")]
		public BitWardenMyAccountSettingsView (NSCoder coder) : base (coder)
		{
			
		}
	}
}
