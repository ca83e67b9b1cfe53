namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The main menu opens the password managers' own account settings through the UI service;
	/// the macOS UIService holds those dialogs, so these hand on to it (false, nothing shown, when
	/// the service is another one).
	/// </summary>
	public static class UIServiceMyAccountSettings
	{
		extension(Services.IUIService service)
		{
			public bool ShowAzureKeyVaultMyAccountSettings() => (service as Services.UIService)?.ShowAzureKeyVaultMyAccountSettings() ?? false;

			public bool ShowOnePasswordMyAccountSettings() => (service as Services.UIService)?.ShowOnePasswordMyAccountSettings() ?? false;

			public bool ShowHubCredentialsMyAccountSettings() => (service as Services.UIService)?.ShowHubCredentialsMyAccountSettings() ?? false;

			public bool ShowDashlaneMyAccountSettings() => (service as Services.UIService)?.ShowDashlaneMyAccountSettings() ?? false;

			public bool ShowRSASecurIDMyAccountSettings() => (service as Services.UIService)?.ShowRSASecurIDMyAccountSettings() ?? false;

			public bool ShowKeeperMyAccountSettings() => (service as Services.UIService)?.ShowKeeperMyAccountSettings() ?? false;

			public bool ShowBitwardenMyAccountSettings() => (service as Services.UIService)?.ShowBitwardenMyAccountSettings() ?? false;

			public bool ShowDPSMyAccountSettings() => (service as Services.UIService)?.ShowDPSMyAccountSettings() ?? false;
		}
	}
}
