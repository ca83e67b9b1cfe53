/*
 * Registered Cocoa view for the wallet data entry settings nib; its constructors just forward to
 * the base.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("WalletDataEntrySettingsView")]
	public class WalletDataEntrySettingsView : BaseView
	{
		public WalletDataEntrySettingsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public WalletDataEntrySettingsView (NSCoder coder) : base (coder)
		{
		}
	}
}
