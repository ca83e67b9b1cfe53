/*
 * Declares the view class that the wallet entry editor reaches through its typed View property,
 * creatable natively or from a coder.
 */
using System;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("WalletDataEntrySettingsView")]
	public class WalletDataEntrySettingsView : BaseView
	{
		public WalletDataEntrySettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public WalletDataEntrySettingsView(NSCoder coder) : base(coder)
		{
		}

		void _DisposeMyResource()
		{
		}
	}
}
