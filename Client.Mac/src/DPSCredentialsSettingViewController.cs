/*
 * Edits the settings of an entry whose credentials come from a password server. AwakeFromNib binds
 * the password controls to the model's credentials. The two browse actions let the user pick a
 * repository and then a credential inside it, and the credential browse needs a repository already
 * chosen. Both browse actions connect through GetRepositoryDataSource, which takes the user name
 * and password either from the user's account settings or from the entry, prompting when needed.
 * OnBeforeOKClick checks the required fields, then clears options whose controls are disabled
 * before the model is saved.
 */
using System;
using System.Windows.Forms;
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using BaseMessageBox = Daldevel.RemoteDesktopManager.AppKitMessageBox;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DPSCredentialsSettingViewController")]
	[EditorForTypeDescriptor(typeof(DPSCredentialResolverConnectionTypeDescriptor))]
	public partial class DPSCredentialsSettingViewController : BaseSettingsViewController
	{
		public DPSCredentialsSettingViewController(IntPtr handle) : base(handle)
		{
		}
		[Export("initWithCoder:")]
		public DPSCredentialsSettingViewController(NSCoder coder) : base(coder)
		{
		}

		public DPSCredentialsSettingViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "DPSCredentialsSettingView", NSBundle.MainBundle)
		{
		}

		public new DPSCredentialsSettingView View { get { return (DPSCredentialsSettingView)base.View; } }

		[Export("azureADAuthentification")]
		bool azureADAuthentification
		{
			get { return ConnectionModel.Credentials.DPSUseAzureADAuthentication; }
			// The assignment sits between WillChangeValue and DidChangeValue so key-value
			// observers bound to this key see the change. The server check runs after the flag is
			// stored, so the flag stays set even when the warning appears.
			set { WillChangeValue("azureADAuthentification"); ConnectionModel.Credentials.DPSUseAzureADAuthentication = value; DidChangeValue("azureADAuthentification"); OnAzureADAuthentificationChanged(); }
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// ContinuouslyUpdatesValue writes each keystroke into the model, which keeps the
			// quality meter bound to the same key in step while the user types.
			pvPassword.TextField.Bind("value", ConnectionModel.Credentials, "dPSPassword", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
			pvPassword.Bind("hidden", ConnectionModel.Credentials, "dPSAlwaysAskPassword", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			pvPassword.Bind("Enabled", ConnectionModel.Credentials, "dPSUseAzureADAuthentication", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			pvPassword.Bind("Enabled", ConnectionModel.Credentials, "dPSUseMyAccountSettings", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			pvPassword.Bind("Enabled", ConnectionModel.Credentials, "dPSUseWindowsAuthentication", new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
			pqvPassword.Bind("value", ConnectionModel.Credentials, "dPSPassword", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
			((PasswordView)pvPassword).ShowToggleButton = true;
			((PasswordView)pvPassword).ShowOptionButton = false;
		}

		public override bool OnBeforeOKClick()
		{
			// The base checks run first, and a false result stops validation before any field is
			// changed.
			if (!base.OnBeforeOKClick())
				return false;

			if (string.IsNullOrWhiteSpace(ConnectionModel.Credentials.DPSServer))
			{
				BaseMessageBox.Show(MsgResources.TheServerUrlIsRequired);
				return false;
			}

			// Both the repository name and the ID are required, because the credential browse
			// later parses the ID as a Guid.
			if (string.IsNullOrEmpty(ConnectionModel.Credentials.DPSRepositoryName) || string.IsNullOrEmpty(ConnectionModel.Credentials.DPSRepositoryID))
			{
				BaseMessageBox.Show(MsgResources.TheRepositoryIsRequired);
				return false;
			}

			// A stored credential is only needed when the user is not asked to pick one from a
			// list at connect time.
			if (!ConnectionModel.Credentials.DPSAlwaysPromptWithList)
			{
				if (string.IsNullOrEmpty(ConnectionModel.Credentials.DPSCredentialId))
				{
					BaseMessageBox.Show(MsgResources.CredentialIsRequired);
					return false;
				}
			}

			// A flag whose checkbox is disabled is forced off, so an option the user cannot
			// currently change is not saved as set.
			if (!chkMyAccountSetting.Enabled)
				ConnectionModel.Credentials.DPSUseMyAccountSettings = false;

			if (!chk365Authentification.Enabled)
				ConnectionModel.Credentials.DPSUseAzureADAuthentication = false;

			if (!chkWindowsAuthentification.Enabled)
				ConnectionModel.Credentials.DPSUseWindowsAuthentication = false;

			if (!chkAlwaysAskPassword.Enabled)
				ConnectionModel.Credentials.DPSAlwaysAskPassword = false;

			if (!pvPassword.TextField.Enabled)
				ConnectionModel.Credentials.DPSPassword = string.Empty;

			// When the account settings or Windows authentication supply the identity, any user
			// name stored on the entry is dropped.
			if (ConnectionModel.Credentials.DPSUseMyAccountSettings || ConnectionModel.Credentials.DPSUseWindowsAuthentication)
				ConnectionModel.Credentials.DPSUsername = string.Empty;

			// In list-prompt mode the stored selection is discarded, because the choice is made
			// each time the entry is used.
			if (ConnectionModel.Credentials.DPSAlwaysPromptWithList)
			{
				ConnectionModel.Credentials.DPSCredentialId = string.Empty;
				ConnectionModel.Credentials.DPSCredentialName = string.Empty;
			}

			return true;
		}

		partial void butBrowseCredentials_Click(NSObject sender)
		{
			// These are the same server and repository checks as on OK, repeated because browsing
			// needs both before it can connect.
			if (string.IsNullOrWhiteSpace(ConnectionModel.Credentials.DPSServer))
			{
				BaseMessageBox.Show(MsgResources.TheServerUrlIsRequired);
				return;
			}
			if (string.IsNullOrEmpty(ConnectionModel.Credentials.DPSRepositoryName) || string.IsNullOrEmpty(ConnectionModel.Credentials.DPSRepositoryID))
			{
				BaseMessageBox.Show(MsgResources.TheRepositoryIsRequired);
				return;
			}

			var repo = GetRepositoryDataSource();
			if (repo == null)
				return;

			try
			{
				Guid repositoryId;
				// If the stored repository ID is not a valid Guid, nothing happens and no message
				// is shown.
				if (Guid.TryParse(ConnectionModel.Credentials.DPSRepositoryID, out repositoryId))
				{
					using (var dlg = new SelectDPSEntryViewController(repo, repositoryId))
					{
						// The selection is stored only when the sheet returns OK. The entry's Id
						// is kept in string form.
						if (DialogHelper.RunSheetForController(dlg) == DialogResult.OK)
						{
							ConnectionModel.Credentials.DPSCredentialName = dlg.SelectedEntry.Name;
							ConnectionModel.Credentials.DPSCredentialId = dlg.SelectedEntry.Id.ToString();
						}
					}
				}
			}
			catch (Exception ex)
			{
				// A cancellation by the user returns silently. Any other error is logged and shown
				// together with its message.
				if (ErrorManager.IsException<UserCancelConnectionException>(ex))
					return;

				LogManager.LogDebug(ex);
				BaseMessageBox.Show(MsgResources.UnableToConnectToDaldevelPasswordServer + System.Environment.NewLine + ex.Message);
			}
		}

		partial void butBrowseVault_Click(NSObject sender)
		{
			if (string.IsNullOrWhiteSpace(ConnectionModel.Credentials.DPSServer))
			{
				BaseMessageBox.Show(MsgResources.TheServerUrlIsRequired);
				return;
			}

			var repo = GetRepositoryDataSource();
			if (repo == null)
				return;

			try
			{
				// A null result means no repository was chosen, and the current values are left as
				// they are.
				var entity = repo.SelectRepository(true);
				if (entity == null)
					return;

				ConnectionModel.Credentials.DPSRepositoryID = entity.IDString;
				ConnectionModel.Credentials.DPSRepositoryName = entity.Name;
			}
			catch (Exception ex)
			{
				if (ErrorManager.IsException<UserCancelConnectionException>(ex))
					return;

				LogManager.LogDebug(ex);
				BaseMessageBox.Show(MsgResources.UnableToConnectToDaldevelPasswordServer + System.Environment.NewLine + ex.Message);
			}
		}

		private void OnAzureADAuthentificationChanged()
		{
			// A temporary data source for the entered server is built only to read
			// AuthenticationWithAzureAD. The result is just a warning and changes nothing.
			if (ConnectionModel.Credentials.DPSUseAzureADAuthentication && !((RDMSConnectionDataSource)new RDMSConnectionDataSource { Server = ConnectionModel.Credentials.DPSServer }).AuthenticationWithAzureAD)
				BaseMessageBox.Show(MsgResources.UnableToConnectToTheServerOrAzureADAuthetnicationIsDisabledOnTheServerTheOptionMayNotWork);
		}

		private RDMSConnectionDataSource GetRepositoryDataSource()
		{
			var repo = new RDMSConnectionDataSource();
			repo.Server = ConnectionModel.Credentials.DPSServer;
			// Each authentication flag is passed on only while its checkbox is enabled.
			repo.UseAzureADAuthentication = ConnectionModel.Credentials.DPSUseAzureADAuthentication && chk365Authentification.Enabled;
			repo.UseWindowsAuthentication = ConnectionModel.Credentials.DPSUseWindowsAuthentication && chkWindowsAuthentification.Enabled;
			repo.CanShowOffline = false;

			string user, password;

			if (ConnectionModel.Credentials.DPSUseMyAccountSettings)
			{
				// If either the user name or the password is missing from the account settings,
				// the account settings dialog opens. If it returns false, the method returns null,
				// and both values are read again after the dialog.
				if (string.IsNullOrEmpty(DataSourceManager.UserSettings.DPSUsername) || string.IsNullOrEmpty(DataSourceManager.UserSettings.DPSPassword))
				{
					if (!Kernel.UIService.ShowDPSMyAccountSettings())
						return null;
				}

				user = DataSourceManager.UserSettings.DPSUsername;
				password = DataSourceManager.UserSettings.DPSPassword;
			}
			else
			{
				user = ConnectionModel.Credentials.DPSUsername;

				// With always-ask set, the user is prompted for the password on every browse.
				if (ConnectionModel.Credentials.DPSAlwaysAskPassword)
					password = Kernel.UIService.ShowLoginPassword(BusinessResources.CredentialResolverConnectionType_DPS, null);
				else
					password = ConnectionModel.Credentials.DPSPassword;
			}

			// The user name is required only when the account-settings checkbox is disabled and
			// Azure AD is off. For example, an empty user with that checkbox enabled passes this
			// check.
			if (string.IsNullOrEmpty(user) && !chkMyAccountSetting.Enabled && !ConnectionModel.Credentials.DPSUseAzureADAuthentication)
			{
				BaseMessageBox.Show(MsgResources.TheUserNameIsRequired);
				return null;
			}

			// The password check is also skipped in always-ask mode, so an empty answer to the
			// prompt reaches the data source.
			if (string.IsNullOrEmpty(password) && !ConnectionModel.Credentials.DPSAlwaysAskPassword && !chkMyAccountSetting.Enabled && !ConnectionModel.Credentials.DPSUseAzureADAuthentication)
			{
				BaseMessageBox.Show(MsgResources.ThePasswordIsRequired);
				return null;
			}

			repo.UserName = user;
			repo.Password = password;

			// A null result from this method has already shown any message needed, so callers just
			// return.
			return repo;
		}
	}
}
