/*
 * Resolves credentials from a Bitwarden vault. Execute takes an API client ID, client secret and
 * master password from account settings or from the entry, initializes the Bitwarden manager with
 * them, then copies the username, password and optional TOTP key either from an item the user
 * picks in a list or from the item whose ID is stored on the entry. InjectDynamicValue lets an
 * owner supply that item ID and turns the list off. HasPromptForCredentials reports no prompt when
 * the connection carries a dynamic value.
 */
using PasswordManagerAccess.Bitwarden;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class CredentialBitwardenResolver(CredentialsConnection credentialsConnection) : CredentialResolver(credentialsConnection, CredentialResolveMode.OnPrompt)
	{
		public override void ClearPromptParameters(CredentialsConnection credentialConnection)
		{
			if (credentialConnection is null)
				return;

			credentialConnection.BitwardenAlwaysPromptWithList = false;
		}

		public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, Managers.ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
		{
			try
			{
				if (CredentialResolveMode == CredentialResolveMode.Never)
					return false;

				base.Execute(credConnection, owner, destination, engine, resolveParameters);

				var credConn = credConnection.Credentials;

				var password = string.Empty;
				var clientId = string.Empty;
				var clientSecret = string.Empty;

				// Account-wide settings are used only when the entry asks for them and policy
				// allows them; otherwise the entry's own stored values apply.
				if (credConn.BitwardenUseMyAccountSettings && !Managers.PolicyManager.Policy.DisableMyAccountSettings)
				{
					var userSettings = Managers.MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.BitwardenSaveLocation, engine);

					// An empty client ID means the account settings are not filled in. The
					// settings dialog is offered only in OnPrompt mode, and a failed dialog
					// returns false rather than cancelling.
					if (string.IsNullOrEmpty(userSettings.BitwardenClientID))
					{
						if (CredentialResolveMode != CredentialResolveMode.OnPrompt)
							return false;

						var successLogin = Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.Bitwarden, CurrentResolverEngine);

						if (!successLogin)
							return false;
					}

					clientId = userSettings.BitwardenClientID;
					clientSecret = userSettings.BitwardenClientSecret;
					password = userSettings.BitwardenPassword;
				}
				else
				{
					password = credConn.BitwardenPassword;
					clientId = credConn.BitwardenClientID;
					clientSecret = credConn.BitwardenClientSecret;

					if (credConn.BitwardenAlwaysPromptForPassword)
					{
						password = Kernel.UIService.ShowLoginPassword(Properties.StaticResources.Bitwarden, Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.Bitwarden), isMasterPassword: true);

						if (string.IsNullOrEmpty(password))
							return false;
					}
				}

				// The custom URL is passed only for on-premises hosting; any other host mode
				// passes an empty string.
				var success = Managers.BitwardenManager.InitializeAPIKey(clientId, clientSecret, password, credConn.BitwardenHostMode == BitwardenHostMode.OnPrem ? credConn.BitwardenCustomUrl : string.Empty);

                // The failure is shown here and then raised as a cancel, so the outer handler
                // rethrows it instead of adding the generic error message.
                if (!success)
                {
                    Kernel.UIService.ShowErrorMessage(string.Format(Properties.MsgResources.UnableToRetrieveXCredentials, Properties.BusinessResources.CredentialResolverConnectionType_Bitwarden));
                    throw new UserCancelConnectionException();
                }

				if (credConn.BitwardenAlwaysPromptWithList)
				{
					if (CredentialResolveMode != CredentialResolveMode.OnPrompt)
						return false;
					

					var result = Kernel.UIService.ShowSelectBitwardenEntry();

					if (result.Canceled || result.SelectedAccount is null)
						throw new UserCancelConnectionException();

					var selectedAccount = result.SelectedAccount;

					UserName = selectedAccount.Username;
					Password = selectedAccount.Password;

					// Spaces are stripped from the TOTP secret, so "JBSW Y3DP" becomes "JBSWY3DP".
					// An OTP is set only when the entry allows OTP retrieval and the item has a
					// TOTP value.
					if (credConn.AllowOTPRetrieval && !string.IsNullOrEmpty(selectedAccount.Totp))
						OTPInfo = new OTPInfo { Key = selectedAccount.Totp?.Replace(" ", string.Empty), TimeStep = 30 };

					CanUseInsecure = !selectedAccount.HidePassword;

					return true;
				}
				else
				{
					var account = Managers.BitwardenManager.GetAccounts().FirstOrDefault(x => x.Id == credConn.BitwardenAccountId);

					if (account is null)
						return false;

					UserName = account.Username;
					Password = account.Password;

					if (credConn.AllowOTPRetrieval && !string.IsNullOrEmpty(account.Totp))
						OTPInfo = new OTPInfo { Key = account.Totp?.Replace(" ", string.Empty), TimeStep = 30 };

					CanUseInsecure = !account.HidePassword;

					return true;
				}
			}
			catch (UserCancelConnectionException)
			{
				throw;
			}
			catch (Exception ex)
			{
				Managers.LogManager.LogDebug(ex);
				Kernel.UIService.ShowErrorMessage(Properties.MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
				return false;
			}
		}

		public override bool HasPromptForCredentials(Connection connection)
		{
			// An injected dynamic value replaces any prompt. The flags below are read from the
			// credentials given at construction, not from the argument.
			if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
				return false;

			return credentialsConnection.BitwardenAlwaysPromptForPassword || credentialsConnection.BitwardenAlwaysPromptWithList;
		}

		public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
		{
			if (owner is null || credentialConnection is null || !Managers.CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
				return false;

			var credentialDynamicValue = GetCredentialDynamicValue(owner, destination);

			if (string.IsNullOrEmpty(credentialDynamicValue) || string.IsNullOrWhiteSpace(credentialDynamicValue))
				return false;

			// The owner's value becomes the Bitwarden item ID and the list is disabled, so Execute
			// takes the direct lookup path.
			credentialConnection.Credentials.BitwardenAccountId = credentialDynamicValue;
			credentialConnection.Credentials.BitwardenAlwaysPromptWithList = false;

			return true;
		}
	}
}
