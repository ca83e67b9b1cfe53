/*
 * Edits KeePass database settings in the user's account: a database path, a password, a key file,
 * and an option to open from a URL with separate server credentials. The server username and
 * password have no widgets. They live in two fields that LoadSettings fills, a login dialog
 * replaces and SaveSettings writes back. Through SetControlStates, the URL check box decides
 * whether the server-credentials button or the file browse button is shown. Both browse handlers
 * open a file panel in the folder of the current path.
 */
using System;
using System.IO;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Task = System.Threading.Tasks.Task;

namespace Client.Views.MyAccountSettings.Credentials;

public class KeePassMyAccountSettingsView : BaseMyAccountSettingsView
{
#pragma warning disable 649, 169
	[Builder.Object] private readonly Entry txtFilename;

	[Builder.Object] private readonly Entry txtKeyfile;

	[Builder.Object] private readonly Button butBrowseFilename;

	[Builder.Object] private readonly Button butFindKeyfile;

	[Builder.Object] private readonly Button butServerCredentials;

	[Builder.Object] private readonly CheckButton chkOpenFromURL;

#pragma warning restore

	private readonly PasswordEntry txtPassword;

	/// <summary>
	/// Server credentials held outside the UI. ClearCredentials empties them, and they reach the
	/// settings only when SaveSettings runs.
	/// </summary>
	private string serverPassword;
	private string serverUsername;


	public KeePassMyAccountSettingsView() : this(BuilderHelper.CreateBuilder())
	{
	}

	private KeePassMyAccountSettingsView(Builder builder) : base(builder.GetRawOwnedObject(nameof(KeePassMyAccountSettingsView)))
	{
		builder.Autoconnect(this);
		BuilderHelper.Translate(this);

		var butRevealPassword = new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealPassword"))
		{
			Visible = !PolicyManager.Policy.DisableRevealPasswordInMyAccountSettings
		};
		txtPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtPassword)), butRevealPassword.Visible ? butRevealPassword : null);


		SetControlStates();
	}


	public override void ClearCredentials()
	{
		txtFilename.Text = string.Empty;
		txtPassword.Password = string.Empty;
		txtKeyfile.Text = string.Empty;
		serverUsername = string.Empty;
		serverPassword = string.Empty;
		chkOpenFromURL.Active = false;
	}

	/// <summary>
	/// Exactly one of the two buttons is visible: checked shows server credentials, unchecked shows
	/// the file browser.
	/// </summary>
	public override void SetControlStates()
	{
		base.SetControlStates();

		butServerCredentials.Visible = chkOpenFromURL.Active;
		butBrowseFilename.Visible = !chkOpenFromURL.Active;
	}

	protected override void ClearSettings(DataSourceUserSettings userSettings)
	{
		userSettings.KeePassFilename = string.Empty;
		userSettings.KeePassPassword = string.Empty;
		userSettings.KeePassKeyfile = string.Empty;
		userSettings.KeePassOpenFromUrl = false;
		userSettings.KeePassServerUsername = string.Empty;
		userSettings.KeePassServerPassword = string.Empty;
	}

	protected override void LoadSettings(DataSourceUserSettings userSettings)
	{
		txtFilename.Text = userSettings.KeePassFilename;
		txtPassword.Password = userSettings.KeePassPassword;
		txtKeyfile.Text = userSettings.KeePassKeyfile;
		serverUsername = userSettings.KeePassServerUsername;
		serverPassword = userSettings.KeePassServerPassword;
		chkOpenFromURL.Active = userSettings.KeePassOpenFromUrl;
	}

	protected override void SaveSettings(DataSourceUserSettings userSettings)
	{
		userSettings.KeePassFilename = txtFilename.Text;
		userSettings.KeePassPassword = txtPassword.Password;
		userSettings.KeePassKeyfile = txtKeyfile.Text;
		userSettings.KeePassOpenFromUrl = chkOpenFromURL.Active;
		userSettings.KeePassServerUsername = serverUsername;
		userSettings.KeePassServerPassword = serverPassword;
	}

	protected override void SaveSettingsGeneral(MyAccountSettingsSaveLocation saveLocation)
	{
		DataSourceManager.UserSettings.KeePassSaveLocation = saveLocation;
	}

	private void OnClickedButServerCredential(object sender, System.EventArgs args)
	{
		// The dialog starts with the current server credentials. On cancel both fields keep their
		// previous values; otherwise both are replaced together.
		var result = Kernel.UIService.ShowLoginUsernamePassword(serverUsername, serverPassword, null, ImageResources.ApplicationKeepassLarge, true, false);
		if (result.Cancel)
		{
			return;
		}

		serverPassword = result.Password;
		serverUsername = result.UserName;
	}

	private void OnClickedBrowseFilename(object sender, System.EventArgs args)
	{
		// The panel opens in the directory of the current filename when one is set. For example,
		// "/home/u/vaults/main.kdbx" gives "/home/u/vaults". An empty entry passes a null folder.
		string folder = null;
		if (!string.IsNullOrEmpty(txtFilename.Text))
		{
			folder = System.IO.Path.GetDirectoryName(txtFilename.Text);
		}

		// Filtered to kdbx files. Only the first returned name is used, and a null or empty result
		// leaves the entry as it is.
		UIManager.ShowOpenPanel(new[] { "kdbx" }, false, filenames =>
		{
			if (filenames == null || filenames.Length < 1) return;
			txtFilename.Text = filenames[0];
		}, folder);
	}

	private void OnClickedFindKeyFile(object sender, System.EventArgs args)
	{
		string folder = null;
		if (!string.IsNullOrEmpty(txtKeyfile.Text))
		{
			folder = System.IO.Path.GetDirectoryName(txtKeyfile.Text);
		}

		// Same flow as the database browse, but any file type is accepted for the key file.
		UIManager.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, filenames =>
		{
			if (filenames == null || filenames.Length < 1) return;
			txtKeyfile.Text = filenames[0];
		}, folder);
	}

	/// <summary>
	/// Re-evaluates which of the two buttons shows whenever the URL option is toggled.
	/// </summary>
	private void OnToggledOpenFromURL(object sender, System.EventArgs args)
	{
		SetControlStates();
	}
}
