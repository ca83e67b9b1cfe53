/*
 * Edits the single Hub username in the user's account settings. LoadSettings fills the entry,
 * CanSaveFromControls requires a non-blank value, SaveSettings writes it back, and
 * SaveSettingsGeneral records where Hub settings are stored.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Task = System.Threading.Tasks.Task;

namespace Client.Views.MyAccountSettings.Credentials;

public class HubMyAccountSettingsView : BaseMyAccountSettingsView
{
#pragma warning disable 649, 169
	[Builder.Object] private readonly Entry txtUsername;

#pragma warning restore

	public HubMyAccountSettingsView() : this(BuilderHelper.CreateBuilder())
	{
	}

	private HubMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject(nameof(HubMyAccountSettingsView)))
	{
		builder.Autoconnect(this);
		BuilderHelper.Translate(this);

		SetControlStates();
	}

	/// <summary>
	/// Trims the entry in place before checking, so the trimmed text is what SaveSettings stores
	/// and whitespace-only input counts as empty. For example, " alice " becomes "alice", while "
	/// " is rejected with the username-required message.
	/// </summary>
	public override bool CanSaveFromControls()
	{
		txtUsername.Text = txtUsername.Text.Trim();

		if (string.IsNullOrEmpty(txtUsername.Text))
		{
			UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, txtUsername);
			return false;
		}


		return true;
	}

	public override void ClearCredentials()
	{
		txtUsername.Text = string.Empty;
	}

	protected override void ClearSettings(DataSourceUserSettings userSettings)
	{
		userSettings.HubUsername = string.Empty;
	}

	protected override void LoadSettings(DataSourceUserSettings userSettings)
	{
		txtUsername.Text = userSettings.HubUsername;
	}

	protected override void SaveSettings(DataSourceUserSettings userSettings)
	{
		userSettings.HubUsername = txtUsername.Text;
	}

	protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
	{
		DataSourceManager.UserSettings.HubSaveLocation = saveLocation;
	}
}
