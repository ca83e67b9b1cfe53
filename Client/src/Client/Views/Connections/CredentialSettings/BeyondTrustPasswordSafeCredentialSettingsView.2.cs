/*
 * Edits the BeyondTrust Password Safe settings in a connection's credentials and lets the user
 * pick an account from the server. The constructor builds the two password entries, shows the
 * license warning, loads the stored values and sets which controls are enabled. Without an
 * Advanced license the settings box is disabled and SaveInConnection refuses to save.
 * CanLoginFromControls is the shared check run before saving and before browsing. The chosen
 * entry's request ID and account ID live in fields, not controls, until SaveInConnection writes
 * them back or another browse replaces them.
 */
using System;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using static Daldevel.RemoteDesktopManager.Business.ProductLicense;

namespace Client.Views.Connections.CredentialSettings
{
	[EditorForTypeDescriptor(typeof(BeyondTrustPasswordSafeCredentialResolverConnectionTypeDescriptor))]
	public class BeyondTrustPasswordSafeCredentialSettingsView : BaseConnectionSettingsView
	{
		[UI]
		private readonly Grid gridInvalidLicense;
		[UI]
		private readonly Grid boxSettings;
		[UI]
		private readonly Image imgInvalidLicense;
		[UI]
		private readonly Label lblTitle;
		[UI]
		private readonly Entry txtHost;
		[UI]
		private readonly CheckButton chkUseMyAccountSettings;
		[UI]
		private readonly Label lblUserName;
		[UI]
		private readonly Entry txtUsername;
		[UI]
		private readonly Label lblDomain;
		[UI]
		private readonly Entry txtDomain;
		[UI]
		private readonly Label lblPassword;
		[UI]
		private readonly CheckButton chkAlwaysAskPassword;
		[UI]
		private readonly Label lblEntry;
		[UI]
		private readonly Entry txtEntryName;
		[UI]
		private readonly Button butBrowseEntry;
		[UI]
		private readonly CheckButton chkAlwaysPromptWithList;
		private readonly PasswordEntry txtPassword;
		private readonly PasswordEntry txtApplicationAPIKey;
		/// <summary>
		/// Request ID and account ID of the selected entry. They are loaded from the connection,
		/// have no controls of their own, and change only when a browse succeeds.
		/// </summary>
		private string entryRequestId;
		private string entryId;

		public BeyondTrustPasswordSafeCredentialSettingsView(ConnectionEngine engine, Connection connection, Daldevel.RemoteDesktopManager.ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode, GetGladeFilePath())
		{
			// The user password gets a button box, while the application API key gets only a
			// visibility button.
			this.txtPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), new PasswordbuttonBox(this.Builder.GetRawOwnedObject("boxPasswordButtons"), true)) { TouchConnection = this.Connection };
			this.txtApplicationAPIKey = new PasswordEntry(this.Builder.GetRawOwnedObject("txtApplicationAPIKey"), new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butPasswordAPIKey"))) { TouchConnection = this.Connection };

			this.imgInvalidLicense.Pixbuf = ImageResources.GetSvgLargeImage(SvgNames.Error, ImagePaletteType.Error).ToPixbuf();
			this.lblTitle.Text = RegistrationManager.GetNotLicensedWarningMessage(ProductTypes.Advanced);

			// Settings load whatever the license state; without an Advanced license the warning
			// grid is shown and the settings box stays visible but disabled.
			LoadSettings();

			var isLicensed = RegistrationManager.IsLicensed(ProductTypes.Advanced, false);
			this.gridInvalidLicense.Visible = !isLicensed;
			this.boxSettings.Sensitive = isLicensed;

			this.SetControlStates();
		}

		public override bool SaveInConnection(Connection connectionToSave)
		{
			// The license is checked again at save time, this time with true as the second
			// argument, and an unlicensed view returns false.
			if (!RegistrationManager.IsLicensed(ProductTypes.Advanced, true))
				return false;

			if (!CanLoginFromControls())
			{
				return false;
			}

			// An entry name is required unless the list prompt is on; the host and username checks
			// in CanLoginFromControls run before this one.
			if (String.IsNullOrEmpty(txtEntryName.Text) && !chkAlwaysPromptWithList.Active)
			{
				UIManager.ShowValidationErrorMessage(MsgResources.EntryIsRequired, this.txtEntryName);
				return false;
			}

			connectionToSave.Credentials.BeyondTrustPasswordSafeHost = this.txtHost.Text;
			connectionToSave.Credentials.BeyondTrustPasswordSafeApplicationAPIKey = this.txtApplicationAPIKey.Password;
			connectionToSave.Credentials.BeyondTrustPasswordSafeUseMyAccountSettings = this.chkUseMyAccountSettings.Active;
			// With account settings on, username, domain and password are stored empty and
			// always-ask is stored false, whatever the disabled controls still hold.
			connectionToSave.Credentials.BeyondTrustPasswordSafeUsername = !this.chkUseMyAccountSettings.Active ? this.txtUsername.Text : string.Empty;
			connectionToSave.Credentials.BeyondTrustPasswordSafeDomain = !this.chkUseMyAccountSettings.Active ? this.txtDomain.Text : string.Empty;
			connectionToSave.Credentials.BeyondTrustPasswordSafePassword = !this.chkUseMyAccountSettings.Active ? this.txtPassword.Password : string.Empty;
			connectionToSave.Credentials.BeyondTrustPasswordSafeAlwaysAskPassword = !this.chkUseMyAccountSettings.Active && this.chkAlwaysAskPassword.Active;
			connectionToSave.Credentials.BeyondTrustPasswordSafeAlwaysPromptWithList = this.chkAlwaysPromptWithList.Active;
			// With the list prompt on, the request ID, entry ID and entry name are all stored
			// empty.
			connectionToSave.Credentials.BeyondTrustPasswordSafeEntryRequestId = !this.chkAlwaysPromptWithList.Active ? entryRequestId : string.Empty;
			connectionToSave.Credentials.BeyondTrustPasswordSafeEntryId = !this.chkAlwaysPromptWithList.Active ? entryId: string.Empty;
			connectionToSave.Credentials.BeyondTrustPasswordSafeEntryName = !this.chkAlwaysPromptWithList.Active ? txtEntryName.Text : string.Empty;

			return true;
		}

		private bool CanLoginFromControls()
		{
			if (String.IsNullOrEmpty(txtHost.Text))
			{
				UIManager.ShowValidationErrorMessage(MsgResources.TheHostIsRequired, this.txtHost);
				return false;
			}
			else if (!txtHost.Text.StartsWith("http://", StringComparison.OrdinalIgnoreCase) 
				   && !txtHost.Text.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				UIManager.ShowValidationErrorMessage(MsgResources.TheHostRequiresAValidHttpOrHttpsUrl, this.txtHost);
				return false;
			}
			if (String.IsNullOrEmpty(txtUsername.Text) && !chkUseMyAccountSettings.Active)
			{
				UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, this.txtUsername);
				return false;
			}

			return true;
		}

		private void LoadSettings()
		{
			this.txtHost.Text = this.Connection.Credentials.BeyondTrustPasswordSafeHost;
			this.chkUseMyAccountSettings.Active = this.Connection.Credentials.BeyondTrustPasswordSafeUseMyAccountSettings;
			this.txtUsername.Text = this.Connection.Credentials.BeyondTrustPasswordSafeUsername;
			this.txtDomain.Text = this.Connection.Credentials.BeyondTrustPasswordSafeDomain;
			this.txtPassword.Password = this.Connection.Credentials.BeyondTrustPasswordSafePassword;
			this.txtApplicationAPIKey.Password = this.Connection.Credentials.BeyondTrustPasswordSafeApplicationAPIKey;
			this.chkAlwaysAskPassword.Active = this.Connection.Credentials.BeyondTrustPasswordSafeAlwaysAskPassword;
			this.entryRequestId = this.Connection.Credentials.BeyondTrustPasswordSafeEntryRequestId;
			this.entryId = this.Connection.Credentials.BeyondTrustPasswordSafeEntryId;
			this.txtEntryName.Text = this.Connection.Credentials.BeyondTrustPasswordSafeEntryName;
			this.chkAlwaysPromptWithList.Active = this.Connection.Credentials.BeyondTrustPasswordSafeAlwaysPromptWithList;
		}

		private void SetControlStates()
		{
			this.lblUserName.Sensitive = this.txtUsername.Sensitive = !chkUseMyAccountSettings.Active;
			this.lblDomain.Sensitive = this.txtDomain.Sensitive = !chkUseMyAccountSettings.Active;
			// The password row is enabled only when account settings and always-ask are both off.
			this.lblPassword.Sensitive = this.txtPassword.Sensitive = !chkUseMyAccountSettings.Active && !chkAlwaysAskPassword.Active;
			this.chkAlwaysAskPassword.Sensitive = !chkUseMyAccountSettings.Active;
			// The entry name, its label and the browse button are disabled while the list prompt
			// is on.
			this.lblEntry.Sensitive = this.txtEntryName.Sensitive = this.butBrowseEntry.Sensitive = !chkAlwaysPromptWithList.Active;
		}

		private void OnBrowseEntry(object sender, EventArgs args)
		{
			if (!CanLoginFromControls())
			{
				return;
			}

			string username;
			string domain;
			string password;

			// With account settings on, the credentials come from the stored user settings. If the
			// stored username is empty the My Account dialog opens, and a false result stops
			// browsing.
			if (this.chkUseMyAccountSettings.Active)
			{
				var userSettings = MyAccountSettingsManager.GetUserSettings(DataSourceManager.UserSettings.BeyondTrustPasswordSafeSaveLocation, Engine);

				if (string.IsNullOrEmpty(userSettings.BeyondTrustPasswordSafeUsername)
					&& !UIManager.ShowMyAccountSettings(MyAccountSettingsType.BeyondTrustPasswordSafe, Engine))
				{
					return;
				}

				// The settings are read again, so a change made in the dialog just shown is read
				// here.
				userSettings = MyAccountSettingsManager.GetUserSettings(DataSourceManager.UserSettings.BeyondTrustPasswordSafeSaveLocation, Engine);
				username = userSettings.BeyondTrustPasswordSafeUsername;
				domain = userSettings.BeyondTrustPasswordSafeDomain;
				password = userSettings.BeyondTrustPasswordSafePassword;

				// When the account keeps its password in memory, the in-memory fields are set up
				// for this connection first. If that setup fails, browsing stops; otherwise the
				// password is replaced by the in-memory field's value.
				if (userSettings.BeyondTrustPasswordSafeKeepPasswordInMemory)
				{
					if (!InMemoryFieldManager.SetupInMemoryFields(this.Connection))
					{
						return;
					}

					password = InMemoryFieldManager.GetInMemoryFieldValue("6DD17193-A122-43C3-A5A8-69962B3893BE");
				}
			}
			else
			{
				username = this.txtUsername.Text;
				domain = this.txtDomain.Text;
				password = this.txtPassword.Password;
			}

			// Host and application API key always come from this form, even when username, domain
			// and password come from account settings.
			var beyondTrustConsoleReader = new BeyondTrustPasswordSafeConsoleReader(new BeyondTrustPasswordSafeConsoleAPICredential
			{
				Host = this.txtHost.Text,
				Username = username,
				Domain = domain,
				Password = password,
				ApplicationAPIKey = this.txtApplicationAPIKey.Password
			});

			var result = Kernel.UIService.SelectBeyondTrustSafePassword(beyondTrustConsoleReader);

			// A cancel, or no selected account, leaves the stored entry untouched.
			if (result.Canceled)
				return;

			var account = result.Account;

			if (account == null)
				return;

			// The request ID is read before anything is stored; an empty ID leaves the request ID,
			// entry ID and name unchanged.
			var requestId = beyondTrustConsoleReader.GetRequestID(account);

			if (string.IsNullOrEmpty(requestId))
			{
				return;
			}

			this.entryRequestId = requestId;

			// Entry ID and displayed name come from the selected account; they reach the
			// connection only when SaveInConnection runs.
			this.entryId = account.AccountID;
			this.txtEntryName.Text = account.Account;
		}

		private void OnInvalidLicenseHelp(object sender, EventArgs args)
		{
			TrackingManager.OpenUrl("https://api.vendor.example/redirection/e08f6c83-9825-4e5e-90b8-8975511f093e", TrackingManager.CampaignHelp);
		}

		private void OnCheckButtonChanged(object sender, EventArgs args)
		{
			// Recomputes the sensitivity of every dependent control from the current check box
			// states.
			SetControlStates();
		}
	}
}
