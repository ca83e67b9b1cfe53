/*
 * Dialog that edits the Azure Key Vault client ID and secret kept in the user's own settings. The
 * exported properties raise key-value change notifications so that bound controls follow them.
 * AwakeFromNib sets up the header, binds the secret field and loads the current values, and
 * OnBeforeOKClick writes them back and saves the user settings.
 */
namespace Daldevel.RemoteDesktopManager {
	using AppKit;
	using Client;
	
	using Foundation;
	
	using Daldevel.RemoteDesktopManager.Managers;
	
	public partial class AzureKeyVaultMyAccountSettingsViewController : BaseViewController
	{
		string clientID;
		string clientSecret;
		string url;

		[Export("clientID")]
		string ClientID
		{
			get { return clientID; }
			set
			{
				// Bracketing the assignment with these calls lets observers, such as the secret
				// field binding, see the new value.
				WillChangeValue("clientID");
				clientID = value;
				DidChangeValue("clientID");
			}
		}
		
		[Export("clientSecret")]
		string ClientSecret
		{
			get { return clientSecret; }
			set
			{
				WillChangeValue("clientSecret");
				clientSecret = value;
				DidChangeValue("clientSecret");
			}
		}
		
		/// <summary>
		/// Url is set to empty on load and is not written back by OnBeforeOKClick.
		/// </summary>
		[Export("url")]
		string Url
		{
			get { return url; }
			set
			{
				WillChangeValue("url");
				url = value;
				DidChangeValue("url");
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			hvHeaderView.Title = Properties.UIResources.gbAzureKeyVaultMyAccountSettings;
			hvHeaderView.Image = Managers.ImageResources.DashboardAzureKeyVaultLarge;
			pvClientSecret.TextField.Bind("value", this, "clientSecret", new NSObjectExtensions.BindingOptions(){ ContinuouslyUpdatesValue = true });
			pvClientSecret.ShowToggleButton = true;
			pvClientSecret.ShowOptionButton = false;
			
			Url = string.Empty;

			ClientID = DataSourceManager.UserSettings.AzureKeyVaultClientID;
			ClientSecret = DataSourceManager.UserSettings.AzureKeyVaultClientSecret;
		}

		public override bool OnBeforeOKClick()
		{
			if (!base.OnBeforeOKClick())
				return false;

			// Both values are stored even when empty, and they are saved only after the base
			// checks pass.
			DataSourceManager.UserSettings.AzureKeyVaultClientID = ClientID;
			DataSourceManager.UserSettings.AzureKeyVaultClientSecret = ClientSecret;
			
			DataSourceManager.SaveUserSettings();
			
			return true;
		}
	}
}
