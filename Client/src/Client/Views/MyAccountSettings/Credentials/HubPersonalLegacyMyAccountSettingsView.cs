/*
 * Edits the legacy Hub Personal username in the user's account settings, moving it between the
 * single entry and HubPersonalUsername through LoadSettings and SaveSettings.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using Task = System.Threading.Tasks.Task;

namespace Client.Views.MyAccountSettings.Credentials;

public class HubPersonalLegacyMyAccountSettingsView : BaseMyAccountSettingsView
{
#pragma warning disable 649, 169
	[Builder.Object] private readonly Entry txtUsername;

#pragma warning restore

	public HubPersonalLegacyMyAccountSettingsView() : this(BuilderHelper.CreateBuilder())
	{
	}

	private HubPersonalLegacyMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject(nameof(HubPersonalLegacyMyAccountSettingsView)))
	{
		builder.Autoconnect(this);
		BuilderHelper.Translate(this);

		SetControlStates();
	}

	public override void ClearCredentials()
	{
		txtUsername.Text = string.Empty;
	}

	protected override void ClearSettings(DataSourceUserSettings userSettings)
	{
		userSettings.HubPersonalUsername = string.Empty;
	}

	protected override void LoadSettings(DataSourceUserSettings userSettings)
	{
		txtUsername.Text = userSettings.HubPersonalUsername;
	}

	/// <summary>
	/// The text is stored exactly as typed, without trimming.
	/// </summary>
	protected override void SaveSettings(DataSourceUserSettings userSettings)
	{
		userSettings.HubPersonalUsername = txtUsername.Text;
	}

	/// <summary>
	/// Records the chosen save location on the shared DataSourceManager.UserSettings rather than on
	/// the settings object passed to SaveSettings.
	/// </summary>
	protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
	{
		DataSourceManager.UserSettings.HubPersonalSaveLocation = saveLocation;
	}
}
