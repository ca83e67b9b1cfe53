/*
 * Edits a Dropbox connection data source in a GTK form built from a builder definition. The
 * constructor fills the local path choices from the Dropbox client's info.json, then copies the
 * data source into the widgets. Save writes the widgets back, and ValidateDataSource checks them
 * before that. The userToken and refreshToken fields hold the working account tokens: they are set
 * on load and by the validate and clear buttons, and Save keeps them unless confirmation is always
 * asked. The change handlers rerun SetControlStates and SetFullLocalPath to switch between the
 * Online layout (email and account validation) and the Local layout (folder path).
 */
using System;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Newtonsoft.Json.Linq;

namespace Client.Views.DataSources
{
	public class DropboxConnectionView : BgalvoTecSourceView
	{
		const int COMBOBOX_COLUMN_NAME = 0;
		const int COMBOBOX_COLUMN_VALUE = 1;

		[UI] private readonly Notebook notebook = null;
		[UI] private readonly Image imgGeneral = null;

		[UI] private readonly Box boxValidation = null;
		[UI] private readonly Label lblEmail = null;
		[UI] private readonly Label lblStatus = null;
		[UI] private readonly Label lblAccountStatus = null;
		[UI] private readonly Label lblLocalPath = null;
		[UI] private readonly Label lblFullLocalPath = null;
		[UI] private readonly Label lblMasterKey = null;

		[UI] private readonly Entry txtName = null;
		[UI] private readonly Entry txtEmail = null;
		[UI] private readonly Entry txtFullLocalPath = null;
		[UI] private readonly Entry txtDropBoxDirectory = null;
		[UI] private readonly Entry txtFilename = null;

		[UI] private readonly ComboBox cbDropBoxMode = null;
		[UI] private readonly ComboBox cbLocalPath = null;

		[UI] private readonly CheckButton ckbAlwaysAskMasterKey = null;
		[UI] private readonly CheckButton ckbCompressDatabaseFile = null;

		[UI] private readonly Button btnValidateDropBox = null;
		[UI] private readonly Button butClearValidation = null;
		private readonly PasswordEntry txtMasterKey = null;

		[UI] private readonly Image imgAdvanced = null;
		[UI] private readonly CheckButton chkUseCurrentDropBoxSessionIfAvailable = null;
		[UI] private readonly CheckButton chkAlwaysAskForConfirmation = null;

		[UI] private readonly CheckButton ckbDisableRevealPassword = null;
		[UI] private readonly CheckButton ckbAllowOfflineMode = null;
		[UI] private readonly SpinButton sbAutoRefresh = null;
		[UI] private readonly Button btnManageCache = null;
		/// <summary>
		/// Working copies of the account tokens. SetControlStates treats an empty userToken as not
		/// yet validated, and Save copies both into the data source only when confirmation is not
		/// always asked.
		/// </summary>
		string userToken;
		string refreshToken;

		public DropboxConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly) : this(dataSource, isReadOnly, BuilderHelper.CreateBuilder())
		{
		}

		/// <summary>
		/// Autoconnect binds the [UI] fields and signal handlers before any of them is used. With a
		/// null data source the view stops right after, so its widgets stay untranslated and empty.
		/// </summary>
		private DropboxConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly, Builder builder) : base(builder.GetRawOwnedObject("DropboxConnectionView"))
		{
			builder.Autoconnect(this);

			ConnectionDataSource = dataSource;
			// The master key entry is wrapped by hand because it has no [UI] attribute. It is made
			// before the check below, as the check box handlers use it even with no data source.
			txtMasterKey = new PasswordEntry(builder.GetRawOwnedObject("txtMasterKey"));
			if (ConnectionDataSource == null) return;

			this.Translate();

			if (isReadOnly) this.SetReadOnly();

			// Local paths are listed first so that the saved path set in LoadDataSource can match
			// one of them. A saved path that matches none is appended as an extra choice by the
			// LocalPath setter.
			LoadLocalPaths();
			LoadDataSource(ConnectionDataSource);
		}

		DropboxMode DropboxMode => cbDropBoxMode.GetSelectedValue<DropboxMode>();

		string LocalPath
		{
			get
			{
				return cbLocalPath.GetSelectedValue<string>() ?? string.Empty;
			}
			// A value that SetValue cannot find among the rows is appended and made active, so a
			// path that is missing from info.json still shows.
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					cbLocalPath.Active = -1;
				}

				if (!cbLocalPath.SetValue(value))
				{
					cbLocalPath.SetActiveIter(cbLocalPath.AppendValues(value));
				}
			}
		}

		/// <summary>
		/// Replaces each path segment that starts with '$' with the environment variable of that
		/// name. The segment stays as it is when the variable is unset or empty. For example,
		/// "$HOME/Dropbox" with HOME=/home/u becomes /home/u/Dropbox.
		/// </summary>
		static string ExpandVariables(string path)
		{
			string[] dirs = path.Split(System.IO.Path.DirectorySeparatorChar);

			for (int i = 0; i < dirs.Length; i++)
			{
				if ((dirs[i] ??= string.Empty).StartsWith('$'))
				{
					string tmp = Environment.GetEnvironmentVariable(dirs[i].TrimStart('$'));
					if (tmp is {Length: > 0})
					{
						dirs[i] = tmp;
					}
				}
			}

			// An absolute path splits with an empty first segment, and Path.Combine loses the
			// root, so the leading '/' is put back. For example, "/opt/db" splits to "", "opt",
			// "db", combines to opt/db, and is returned as /opt/db.
			return (string.IsNullOrEmpty(dirs[0]) ? "/" : string.Empty) + System.IO.Path.Combine(dirs);
		}

		public override void Save()
		{
			base.Save();

			if (!(ConnectionDataSource is DropBoxConnectionDataSource dropBoxDataSource))
			{
				return;
			}

			// When confirmation is always asked no tokens are kept, so every stored credential is
			// blanked, including the secret.
			if (!chkAlwaysAskForConfirmation.Active)
			{
				dropBoxDataSource.UserToken = userToken;
				dropBoxDataSource.RefreshToken = refreshToken;
			}
			else
			{
				dropBoxDataSource.UserToken = string.Empty;
				dropBoxDataSource.UserSecret = string.Empty;
				dropBoxDataSource.RefreshToken = string.Empty;
			}

			DropboxMode mode = DropboxMode;
			dropBoxDataSource.Mode = mode;
			dropBoxDataSource.Name = txtName.Text;
			dropBoxDataSource.FileName = txtFilename.Text;
			dropBoxDataSource.Directory = txtDropBoxDirectory.Text;
			// Only the field that belongs to the chosen mode is stored. The other is blanked, so a
			// mode switch leaves no stale path or email.
			dropBoxDataSource.LocalPath = mode == DropboxMode.Local ? LocalPath : string.Empty;
			dropBoxDataSource.Email = mode == DropboxMode.Online ? txtEmail.Text : string.Empty;

			dropBoxDataSource.AutoRefreshInterval = (int)sbAutoRefresh.Value;
			dropBoxDataSource.AlwaysAskForPassword = chkAlwaysAskForConfirmation.Active;
			dropBoxDataSource.OfflineMode = ckbAllowOfflineMode.Active ? OfflineMode.OfflineCache : OfflineMode.None;
			dropBoxDataSource.DisableRevealPassword = ckbDisableRevealPassword.Active;
			dropBoxDataSource.UseCurrentDropBoxSession = chkUseCurrentDropBoxSessionIfAvailable.Active;

			dropBoxDataSource.CompressContent = ckbCompressDatabaseFile.Active;
			dropBoxDataSource.PromptForMasterKeyPassword = ckbAlwaysAskMasterKey.Active;
			dropBoxDataSource.MasterKeyPassword = ckbAlwaysAskMasterKey.Active ? string.Empty : txtMasterKey.Password;
		}

		/// <summary>
		/// Checks run in order and stop at the first failure, which is shown to the user: name,
		/// filename, email (Online mode without always-ask confirmation), then a non-empty folder
		/// that exists (Local mode).
		/// </summary>
		public override bool ValidateDataSource()
		{
			if (string.IsNullOrWhiteSpace(txtName.Text))
			{
				UIManager.ShowValidationErrorMessage(MsgResources.TheNameIsRequired, txtName);
				return false;
			}

			if (string.IsNullOrEmpty(txtFilename.Text))
			{
				UIManager.ShowValidationErrorMessage(MsgResources.TheFilenameIsRequired, txtFilename);
				return false;
			}

			if (string.IsNullOrEmpty(txtEmail.Text) && !chkAlwaysAskForConfirmation.Active &&
				DropboxMode == DropboxMode.Online)
			{
				UIManager.ShowValidationErrorMessage(MsgResources.YourDropboxAccountEmailIsRequired, txtEmail);
				return false;
			}

			if (string.IsNullOrEmpty(LocalPath) && DropboxMode == DropboxMode.Local)
			{
				UIManager.ShowValidationErrorMessage(MsgResources.TheLocalPathIsRequired, cbLocalPath);
				return false;
			}

			// The empty check above runs first, so this only reports a folder that was given but
			// is missing on disk.
			if (!System.IO.Directory.Exists(LocalPath) && DropboxMode == DropboxMode.Local)
			{
				UIManager.ShowValidationMessage(MsgResources.UnableToFindTheLocalPathFolder);
				return false;
			}

			return true;
		}

		void LoadDataSource(BaseConnectionDataSource connectionDataSource)
		{
			imgGeneral.Pixbuf = ImageResources.GetSectionImage(SvgNames.DropBox).ToPixbuf();
			imgAdvanced.Pixbuf = ImageResources.GetSectionImage(SvgNames.DropBox).ToPixbuf();

			if (connectionDataSource is DropBoxConnectionDataSource dropBoxDataSource)
			{
				userToken = dropBoxDataSource.UserToken;
				refreshToken = dropBoxDataSource.RefreshToken;
				txtName.Text = dropBoxDataSource.Name;
				txtFilename.Text = dropBoxDataSource.FileName;
				txtDropBoxDirectory.Text = dropBoxDataSource.Directory;
				txtEmail.Text = dropBoxDataSource.Email;
				LocalPath = dropBoxDataSource.LocalPath;

				sbAutoRefresh.Value = dropBoxDataSource.AutoRefreshInterval;
				chkAlwaysAskForConfirmation.Active = dropBoxDataSource.AlwaysAskForPassword;
				ckbAllowOfflineMode.Active = dropBoxDataSource.OfflineMode == OfflineMode.OfflineCache;
				ckbDisableRevealPassword.Active = dropBoxDataSource.DisableRevealPassword;
				chkUseCurrentDropBoxSessionIfAvailable.Active = dropBoxDataSource.UseCurrentDropBoxSession;

				ckbCompressDatabaseFile.Active = dropBoxDataSource.CompressContent;
				// Unknown is left out of the choices and a stored Unknown is shown as Local, so a
				// new data source starts in Local mode.
				cbDropBoxMode.PopulateLocalized<DropboxMode>(dropBoxDataSource.Mode == DropboxMode.Unknown ? DropboxMode.Local : dropBoxDataSource.Mode, new[] { DropboxMode.Unknown });
				ckbAlwaysAskMasterKey.Active = dropBoxDataSource.PromptForMasterKeyPassword;
				txtMasterKey.Password = dropBoxDataSource.MasterKeyPassword;
			}
			else
			{
				txtName.Text = string.Empty;
				txtFilename.Text = string.Empty;
				txtDropBoxDirectory.Text = string.Empty;
				txtEmail.Text = string.Empty;
				LocalPath = string.Empty;

				ckbAlwaysAskMasterKey.Active = true;
				txtMasterKey.Password = string.Empty;
			}

			// Runs last because it reads the mode combo and check boxes filled above to decide
			// which controls show.
			SetControlStates();
		}

		/// <summary>
		/// Offers the personal and business folders from the Dropbox client's ~/.dropbox/info.json
		/// as local path choices. A missing or empty file adds nothing, and malformed JSON is
		/// logged without stopping the view.
		/// </summary>
		void LoadLocalPaths()
		{
			string ProcessPath(string path)
			{
				// Each ~ becomes $HOME, so ExpandVariables resolves it to the home folder.
				return ExpandVariables(path.Replace("~", "$HOME", StringComparison.Ordinal));
			}

			string jsonText = string.Empty;
			string dropBoxSettings =
				System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dropbox", "info.json");
			if (System.IO.File.Exists(dropBoxSettings))
			{
				jsonText = System.IO.File.ReadAllText(dropBoxSettings);
			}

			if (string.IsNullOrEmpty(jsonText))
			{
				return;
			}

			try
			{
				JObject dropboxInfo = JObject.Parse(jsonText);
				JToken personalPath = dropboxInfo["personal"]?["path"];
				if (personalPath != null)
				{
					cbLocalPath.Model.AppendValues(ProcessPath(personalPath.Value<string>()));
				}

				JToken businessPath = dropboxInfo["business"]?["path"];
				if (businessPath != null)
				{
					cbLocalPath.Model.AppendValues(ProcessPath(businessPath.Value<string>()));
				}
			}
			catch (Exception e)
			{
				LogManager.LogSilentError(e);
			}
		}

		void SetControlStates()
		{
			// Online mode shows the email and account validation controls. Any other mode shows
			// the local path controls instead.
			bool visible = DropboxMode == DropboxMode.Online;
			lblStatus.Visible = visible;
			lblAccountStatus.Visible = visible;
			lblEmail.Visible = visible;
			txtEmail.Visible = visible;
			boxValidation.Visible = visible;
			chkAlwaysAskForConfirmation.Visible = visible;
			lblLocalPath.Visible = !visible;
			cbLocalPath.Visible = !visible;
			lblFullLocalPath.Visible = !visible;
			txtFullLocalPath.Visible = !visible;

			btnValidateDropBox.Sensitive = !chkAlwaysAskForConfirmation.Active;
			butClearValidation.Sensitive = !chkAlwaysAskForConfirmation.Active;

			if (chkAlwaysAskForConfirmation.Active)
			{
				lblAccountStatus.Text = MsgResources.NoValidationRequired;
			}
			else
			{
				lblAccountStatus.Text = string.IsNullOrEmpty(userToken)
					? MsgResources.TheAccountNotValidatedYet
					: string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, txtEmail.Text);
			}

			// Exactly one of validate and clear shows: validate while no user token is held, clear
			// once one is.
			btnValidateDropBox.Visible = string.IsNullOrEmpty(userToken);
			butClearValidation.Visible = !string.IsNullOrEmpty(userToken);
			// The cache button applies only when offline mode is on and the global offline engine
			// is LiteDB.
			btnManageCache.Visible = ckbAllowOfflineMode.Active &&
									 OptionManager.Options.OfflineEngineType == OfflineEngineType.LiteDB;
			txtMasterKey.Sensitive = !ckbAlwaysAskMasterKey.Active;
			lblMasterKey.Sensitive = txtMasterKey.Sensitive;
		}

		/// <summary>
		/// Shows where the database file sits in Local mode by joining path, directory and
		/// filename. In any other mode the field is blanked.
		/// </summary>
		void SetFullLocalPath()
		{
			if (cbDropBoxMode.GetSelectedValue<DropboxMode>() != DropboxMode.Local)
			{
				txtFullLocalPath.Text = string.Empty;
				return;
			}

			// Separators are trimmed from the directory because Path.Combine treats a rooted
			// "/rdm/" as absolute and drops the local path. With /home/u/Dropbox, "/rdm/" and
			// db.rdm, the result is /home/u/Dropbox/rdm/db.rdm.
			txtFullLocalPath.Text = System.IO.Path.Combine(LocalPath,
				txtDropBoxDirectory.Text.Trim(System.IO.Path.DirectorySeparatorChar), txtFilename.Text);
		}

		void OnAlwaysAskConfirmation(object sender, EventArgs args)
		{
			SetControlStates();
		}

		void OnAlwaysAskMasterKeyCheck(object sender, EventArgs args)
		{
			SetControlStates();
		}

		async void OnValidateDropBoxClicked(object sender, EventArgs args)
		{
			if (!(ConnectionDataSource is DropBoxConnectionDataSource dropBoxDataSource))
			{
				return;
			}

			// While the stored access token fails validation, a new token pair is requested with
			// the refresh token and copied into both the data source and the working fields. An
			// empty access token ends the attempt with no message.
			while (!DropBoxConnectionDataSource.ValidateAccessToken(dropBoxDataSource.UserToken))
			{
				// Try refreshing using the refresh token
				(dropBoxDataSource.UserToken, dropBoxDataSource.RefreshToken) =
					DropBoxManager.GetTokenInfo(dropBoxDataSource.RefreshToken);
				userToken = dropBoxDataSource.UserToken;
				refreshToken = dropBoxDataSource.RefreshToken;

				if (string.IsNullOrEmpty(dropBoxDataSource.UserToken))
				{
					return;
				}
			}

			// Awaits the account request; a failure shows its message.
			Dropbox.Api.Users.FullAccount account;
			try
			{
				account = await DropBoxManager.GetDropBoxClient(dropBoxDataSource.UserToken).Users.GetCurrentAccountAsync();
			}
			catch (Exception ex)
			{
				UIManager.ShowValidationMessage(ex.Message);
				return;
			}
			// The email comes from the account itself. Since the loop left a valid user token,
			// SetControlStates then reports the account as validated.
			txtEmail.Text = account.Email;

			SetControlStates();
		}

		/// <summary>
		/// Drops the tokens from both the working fields and the data source at once, so they are
		/// gone even if Save is never called.
		/// </summary>
		void OnClearValidation(object sender, EventArgs args)
		{
			userToken = null;
			refreshToken = null;
			txtEmail.Text = string.Empty;
			if (ConnectionDataSource is DropBoxConnectionDataSource dropBoxDataSource)
			{
				dropBoxDataSource.UserToken = string.Empty;
				dropBoxDataSource.UserSecret = string.Empty;
				dropBoxDataSource.RefreshToken = string.Empty;
			}

			SetControlStates();
		}

		void OnLocalPathChanged(object sender, EventArgs args)
		{
			SetFullLocalPath();
		}

		void OnManageCache(object sender, EventArgs args)
		{
			Kernel.ActionService.DiagnoseOfflineCache(this.ConnectionDataSource);
		}

		void OnModeValueChanged(object sender, EventArgs args)
		{
			SetControlStates();
			SetFullLocalPath();
		}

		void OnTxtDropBoxDirectoryChanged(object sender, EventArgs args)
		{
			SetFullLocalPath();
		}

		void OnTxtFileNameChanged(object sender, EventArgs args)
		{
			SetFullLocalPath();
		}
	}
}
