/*
 * Resolves credentials from a Centrify tenant. Execute picks a login username and password from
 * account settings or the entry and starts tenant authentication. It then reads the target
 * account's username, domain and password, either for an account the user chooses from the
 * tenant's list or for the account ID stored on the entry. A failed authentication, a failed
 * lookup or a cancelled dialog is raised as UserCancelConnectionException and rethrown. Other
 * errors clear the failed Centrify connection, are logged silently and give false.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
	public class CredentialCentrifyResolver(CredentialsConnection credentialsConnection) : CredentialResolver(credentialsConnection, CredentialResolveMode.OnPrompt)
	{
		public override void ClearPromptParameters(CredentialsConnection credentialConnection)
		{
			if (credentialConnection is null)
				return;

			credentialConnection.PromptForCredential = false;
			credentialConnection.CentrifyAlwaysPromptWithList = false;
		}

		public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, Managers.ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
		{
			try
			{
				if (CredentialResolveMode == CredentialResolveMode.Never)
					return false;

				base.Execute(credConnection, owner, destination, engine, resolveParameters);

				var credConn = credConnection.Credentials;

				var username = string.Empty;
				var password = string.Empty;

				if (credConn.CentrifyUseMyAccountSettings && !Managers.PolicyManager.Policy.DisableMyAccountSettings)
				{
					var userSettings = Managers.MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.CentrifySaveLocation, engine);

					if (string.IsNullOrEmpty(userSettings.CentrifyUsername))
					{
						// Only OnPrompt mode may open the settings dialog; a dialog that does not
						// succeed cancels the connection.
						if (CredentialResolveMode != CredentialResolveMode.OnPrompt)
							return false;

						var successLogin = Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.Centrify, CurrentResolverEngine);

						if (!successLogin)
							throw new UserCancelConnectionException();
					}

					username = userSettings.CentrifyUsername;
					password = userSettings.CentrifyPassword;
				}
				else
				{
					username = credConn.CentrifyUsername;
					password = credConn.CentrifyPassword;
				}

				// Authentication is started before the lookups below, which take only an account
				// ID. A failed start cancels the connection.
				var authentication = Managers.CentrifyManager.StartAuthentication(credConn.CentrifyTenantURL, username, password);

				if (!authentication)
					throw new UserCancelConnectionException();

				if (credConn.CentrifyAlwaysPromptWithList)
				{
					// The list path fetches all accounts and lets the user pick one, then reads
					// its password before its username and domain. Any failed call or a cancelled
					// pick cancels the connection.
					var (success, setupAccounts) = Managers.CentrifyManager.GetAccounts();

					if (!success)
						throw new UserCancelConnectionException();

					var result = Kernel.UIService.ShowSelectCentrifyPasswordEntry(setupAccounts);

					if (result.Canceled)
						throw new UserCancelConnectionException();

					var account = result.CentrifyCredential;

					var (resultPassword, retrivedPassword) = Managers.CentrifyManager.GetPassword(account.Id);

					if (!resultPassword)
						throw new UserCancelConnectionException();

					var (resultCredential, retrievedUsername, retrievedDomain) = Managers.CentrifyManager.GetAccountCredentials(account.Id);

					if (!resultCredential)
						throw new UserCancelConnectionException();

					UserName = retrievedUsername;
					Domain = retrievedDomain;
					Password = retrivedPassword;
				}
				else
				{
					var (resultCredential, retrievedUsername, retrievedDomain) = Managers.CentrifyManager.GetAccountCredentials(credConn.CentrifyAccountID);

					if (!resultCredential)
						throw new UserCancelConnectionException();

					UserName = retrievedUsername;
					Domain = retrievedDomain;

					var (resultPassword, retrivedPassword) = Managers.CentrifyManager.GetPassword(credConn.CentrifyAccountID);

					if (!resultPassword)
						throw new UserCancelConnectionException();

					Password = retrivedPassword;
				}

				return true;
			}
			catch (Exception ex)
			{
				// Cancellations recognised by the error service are rethrown. Any other error
				// removes the failed Centrify connection before it is logged silently.
				if (Kernel.ErrorService.IsException<UserCancelConnectionException>(ex))
					throw;

				Managers.CentrifyManager.RemoveFailedCentrifyConnection();
				Managers.LogManager.LogSilentErrorWithoutErrorHandling(ex);

				return false;
			}
		}

		public override bool HasPromptForCredentials(Connection connection)
		{
			// Otherwise the answer comes only from the list flag of the credentials given at
			// construction.
			if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
				return false;

			return credentialsConnection.CentrifyAlwaysPromptWithList;
		}

		public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
		{
			if (owner is null || credentialConnection is null || !Managers.CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
				return false;

			var credentialDynamicValue = GetCredentialDynamicValue(owner, destination);

			if (string.IsNullOrEmpty(credentialDynamicValue))
				return false;

			// The owner's value becomes the account ID and both prompts are cleared, so Execute
			// follows the direct path.
			credentialConnection.Credentials.CentrifyAccountID = credentialDynamicValue;
			credentialConnection.Credentials.PromptForCredential = false;
			credentialConnection.Credentials.CentrifyAlwaysPromptWithList = false;

			return true;
		}
	}
}
