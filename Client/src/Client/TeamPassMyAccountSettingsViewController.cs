/*
 * Edits a single TeamPass API key, shown masked in a password view and bound to the exported
 * apiKey property. The overrides copy the key to and from DataSourceUserSettings, and the save
 * location is kept in DataSourceManager.UserSettings.
 */
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client
{
	public class TeamPassMyAccountSettingsViewController : BaseMyAccountSettingsViewController
	{
		private string apiKey;

		public TeamPassMyAccountSettingsViewController(NativeHandle handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public TeamPassMyAccountSettingsViewController(NSCoder coder) : base(coder)
		{
		}

		public TeamPassMyAccountSettingsViewController(ConnectionEngine engine) : base(engine)
		{
		}

		protected override MyAccountSettingsType MyAccountSettingsType => MyAccountSettingsType.TeamPass;

		/// <summary>
		/// The change notifications refresh the key field when ClearFields or LoadSettings assign
		/// the property.
		/// </summary>
		[Export("apiKey")]
		private string ApiKey
		{
			get => apiKey;
			set
			{
				WillChangeValue("apiKey");
				apiKey = value;
				DidChangeValue("apiKey");
			}
		}

		protected override void AddAccountSpecificRowsToBox(UIBox box)
		{
			var bindingOptions = new BindingOptions {ContinuouslyUpdatesValue = true};
			
			var txtApiKey = new UIPasswordViewCell(Engine, 300.0f);
			// Key-value coding resolves "self.apiKey" through self to the apiKey key exported
			// above, so this binds the same property as "apiKey" would.
			txtApiKey.NativePasswordView.TextField.Bind("value", this, "self.apiKey", bindingOptions);
			txtApiKey.NativePasswordView.ShowToggleButton = true;
			txtApiKey.NativePasswordView.ShowOptionButton = false;
					
			box.CreateStandardRow(new UILabelCell(UIResources.lblApiKey, 150.0f), txtApiKey);
		}

		/// <summary>
		/// Blanks only the form; ClearSettings blanks the stored key.
		/// </summary>
		protected override void ClearFields()
		{
			ApiKey = string.Empty;
		}

		protected override void ClearSettings(DataSourceUserSettings userSettings)
		{
			userSettings.TeamPassApiKey = string.Empty;
		}

		protected override void LoadSettings(DataSourceUserSettings userSettings)
		{
			ApiKey = userSettings.TeamPassApiKey;
		}

		protected override MyAccountSettingsSaveLocation LoadSettingsGeneral()
		{
			return DataSourceManager.UserSettings.TeamPassSaveLocation;
		}

		protected override void SaveSettings(DataSourceUserSettings userSettings)
		{
			userSettings.TeamPassApiKey = ApiKey;
		}

		/// <summary>
		/// Writes the inherited saveLocation to the property that LoadSettingsGeneral reads.
		/// </summary>
		protected override void SaveSettingsGeneral()
		{
			DataSourceManager.UserSettings.TeamPassSaveLocation = saveLocation;
		}
	}
}
