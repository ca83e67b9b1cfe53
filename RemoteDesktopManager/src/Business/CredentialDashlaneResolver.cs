/*
 * Resolves a connection's username and password from a Dashlane vault. Execute takes the vault
 * login either from the user's account settings (when enabled and not disabled by policy) or from
 * the connection's own Dashlane fields. It then opens the vault and picks one entry, by stored
 * account ID or from a list the user chooses from, and copies its username and password onto the
 * resolver. InjectDynamicValue can replace the stored account ID with an owner's dynamic value and
 * clear both prompt flags, which steers Execute onto the ID path. A user cancel or any other
 * failure surfaces as UserCancelConnectionException.
 */
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using PasswordManagerAccess.Common;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Managers.UIManager;
using static Daldevel.RemoteDesktopManager.Managers.LogManager;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class CredentialDashlaneResolver : CredentialResolver
	{

		/// <summary>
		/// Starts in Prompt mode, which Execute requires before it shows the Dashlane entry list.
		/// </summary>
		public CredentialDashlaneResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Prompt)
		{
		}

		public override void ClearPromptParameters(CredentialsConnection credentialConnection)
		{
			// A null connection is ignored; otherwise both prompt flags are turned off so later
			// resolution uses the stored account ID.
			if (credentialConnection == null)
			{
				return;
			}

			credentialConnection.PromptForCredential = false;
			credentialConnection.DashlaneAlwaysPromptWithList = false;
		}

		/// <summary>
		/// Returns true after setting UserName and Password from the chosen entry. Returns false
		/// when the mode is None, the vault login is empty, or list selection is needed outside
		/// Prompt mode. A cancel or any other failure ends in UserCancelConnectionException.
		/// </summary>
		public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
		{
			if (this.CredentialResolveMode == CredentialResolveMode.None)
				return false;

			base.Execute(credConnection, owner, destination, engine, resolveParameters);
			var creds = credConnection.Credentials;
            string username;
            string password;

            if (creds.DashlaneUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                var myAccountSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.DashlaneSaveLocation, engine);

                if (string.IsNullOrEmpty(myAccountSettings.DashlaneUsername) || string.IsNullOrEmpty(myAccountSettings.DashlanePassword))
                {

                    // If the shared settings lack a login, the settings dialog is shown; an
                    // unsuccessful close cancels the connection.
                    if (!UIService.ShowMyAccountSettings(MyAccountSettingsType.Dashlane, engine))
                    {
                        throw new UserCancelConnectionException();
                    }
                }

                username = myAccountSettings.DashlaneUsername;
                password = myAccountSettings.DashlanePassword;
            }
            else
            {
                username = creds.DashlaneUsername;
                password = creds.DashlanePassword;
            }

            // Covers both login sources, including shared settings that are still empty after the
            // dialog.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                UIService.ShowErrorMessage(MsgResources.TheUsernameAndPasswordAreRequired, false);
                return false;
            }

            try
            {
                var vault = PasswordManagerAccess.Dashlane.Vault.Open(username, password, new DashlaneUI(), new DashlaneSecureStorage());
	            PasswordManagerAccess.Dashlane.Account account;

                if (creds.DashlaneAlwaysPromptWithList)
                {
                    // The entry list needs user interaction, so outside Prompt mode resolution
                    // fails without showing it.
                    if (this.CredentialResolveMode != CredentialResolveMode.Prompt)
                        return false;

                    account = UIService.SelectDashlaneEntry(vault);
	            }
                else
                {
                    if (string.IsNullOrEmpty(creds.DashlaneAccountID))
                    {
                        ShowErrorMessage(MsgResources.TheAccountIDIsInvalid);
                        throw new UserCancelConnectionException();
                    }

	                account = DashlaneHelper.GetAccount(vault, creds.DashlaneAccountID);
                }

				// A null account from either path cancels the connection.
				if (account == null)
				{
					throw new UserCancelConnectionException();
				}
				
                UserName = account.Username;
                Password = account.Password;
                return true;
            }
            catch (UserCancelConnectionException)
            {
                // Rethrown unchanged so the general handler below does not log a user cancel as an
                // error.
                throw;
            }
            catch (Exception ex)
            {
	            // Other failures, such as errors opening the vault, are logged and reported, then
	            // turned into a cancel below.
	            LogSilentErrorWithoutErrorHandling(ex);
	            UIManager.ShowErrorMessage(MsgResources.AnUnknownErrorOccuredPleaseCheckTheApplicationLogsForMoreInformation);
            }

            throw new UserCancelConnectionException();
        }

		public override bool HasPromptForCredentials(Connection connection)
		{
			// A dynamic value supplies the account ID, so no prompt is needed.
			if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
			{
				return false;
			}

			return credentialsConnection.PromptForCredential || credentialsConnection.DashlaneAlwaysPromptWithList;
		}

		public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
		{
			if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
			{
				return false;
			}

			string credentialDynamicValue = CredentialResolver.GetCredentialDynamicValue(owner, destination);

			if (string.IsNullOrEmpty(credentialDynamicValue))
			{
				return false;
			}

			// Exactly one part is accepted: "abc" yields one identifier and is used, while
			// "abc|def" yields two and is rejected.
			string[] identifiers = credentialDynamicValue.Split('|');

			if (identifiers.Count() != 1)
			{
				return false;
			}

			string dashlaneAccountID = identifiers[0];

			// Both prompt flags are cleared so Execute resolves by this ID instead of showing the
			// list.
			credentialConnection.Credentials.DashlaneAccountID = dashlaneAccountID;
			credentialConnection.Credentials.PromptForCredential = false;
			credentialConnection.Credentials.DashlaneAlwaysPromptWithList = false;

			return true;
		}
	}
}
