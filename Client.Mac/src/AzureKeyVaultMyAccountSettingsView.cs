/*
 * Native view class for the Azure Key Vault account settings panel; both constructors only pass
 * the handle or coder to BaseView.
 */
namespace Daldevel.RemoteDesktopManager {
	using System;

	using Foundation;
	using AppKit;
	using Client;

	[Register ("AzureKeyVaultMyAccountSettingsView")]
	public class AzureKeyVaultMyAccountSettingsView : BaseView {
		public AzureKeyVaultMyAccountSettingsView (nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AzureKeyVaultMyAccountSettingsView (NSCoder coder) : base (coder)
		{
		}
	}
}
