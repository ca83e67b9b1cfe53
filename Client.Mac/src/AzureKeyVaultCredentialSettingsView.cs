/*
 * Native view class for the Azure Key Vault credential settings panel; both constructors only pass
 * the handle or coder to BaseView.
 */
namespace Daldevel.RemoteDesktopManager {
	using System;

	using Foundation;
	using AppKit;
	using Client;

	[Register ("AzureKeyVaultCredentialSettingsView")]
	public class AzureKeyVaultCredentialSettingsView : BaseView {
		public AzureKeyVaultCredentialSettingsView (nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AzureKeyVaultCredentialSettingsView (NSCoder coder) : base (coder)
		{
		}
	}
}
