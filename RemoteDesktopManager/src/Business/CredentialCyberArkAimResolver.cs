
/*
 * Resolves credentials through CyberArk AIM. Execute checks the license, the resolve mode and
 * policy, then builds a CyberArkAimParameter. The application ID and certificate settings come
 * from account settings or from the entry, and the URL, safe, folder and object come from the
 * entry. The CyberArk AIM service is then asked for the username and password. A null answer shows
 * an error and cancels the connection, while other exceptions are logged silently and return
 * false.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
	public class CredentialCyberArkAimResolver : CredentialResolver
	{
		public CredentialCyberArkAimResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.OnPrompt)
		{
			CanUseInsecure = false;
		}

		public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, Managers.ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
		{
			try
			{
				// The license check comes before the mode check, so an unlicensed product logs and
				// returns false even in Never mode. The log names the owner's credential entry, or
				// this entry when there is no owner.
				if (!Managers.RegistrationManager.IsLicensed(ProductLicense.ProductTypes.RDM_RDG))
				{
					Managers.LogManager.LogInvalidLicense(Managers.EngineCurrencyManager.DataSourceEngine.FindConnection(owner?.CredentialConnectionID ?? credConnection.IDString), ProductLicense.ProductTypes.RDM_RDG);
					return false;
				}

				var credConn = credConnection.Credentials;

				if (CredentialResolveMode == CredentialResolveMode.Never)
					return false;

				// A policy block shows the disabled-action message and cancels rather than
				// returning false.
				if (Managers.PolicyManager.Policy.DisableCyberArkPasswordRetrieval)
				{
					Managers.PolicyManager.ShowActionDisabledMessage("DisableCyberArkPasswordRetrieval");
					throw new UserCancelConnectionException();
				}

				base.Execute(credConnection, owner, destination, engine, resolveParameters);

				var parameter = new CyberArkAimParameter();

				if (credConn.CyberArkAimUseMyAccountSettings && !Managers.PolicyManager.Policy.DisableMyAccountSettings)
				{
					var userSettings = Managers.MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.CyberArkAimSaveLocation, engine);

					// Completeness is judged from the data source's current user settings, while
					// the values below come from userSettings, which is read again after the dialog.
					if (string.IsNullOrEmpty(Kernel.DataSourceService.UserSettings.CyberArkAimApplicationID) || string.IsNullOrEmpty(Kernel.DataSourceService.UserSettings.CyberArkAimCertificateThumbprint))
					{
						// A dialog that does not succeed returns false instead of cancelling.
						var successLogin = Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.CyberArkAim, engine);

						if (!successLogin)
						{
							return false;
						}

						userSettings = Managers.MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.CyberArkAimSaveLocation, engine);
					}

					parameter.AppID = userSettings.CyberArkAimApplicationID;
					parameter.CertificateMode = userSettings.CyberArkAimCertificateMode;
					parameter.CertificateThumbprint = userSettings.CyberArkAimCertificateThumbprint;
				}
				else
				{
					parameter.AppID = credConn.CyberArkAimApplicationId;
					parameter.CertificateMode = credConn.CyberArkAimCertificateMode;
					parameter.CertificateThumbprint = credConn.CyberArkAimCertificateThumbprint;
				}

				// The location and reason settings always come from the entry, whichever source
				// supplied the application ID and certificate.
				parameter.AimUrl = credConn.CyberArkAimUrl;
				parameter.ApplicationName = credConn.CyberArkAimApplicationName;
				parameter.Safe = credConn.CyberArkAimSafeName;
				parameter.Folder = credConn.CyberArkAimFolder;
				parameter.Object = credConn.CyberArkAimObject;
                parameter.PromptForReason = credConn.CyberArkAimPromptForReason;

                var password = Kernel.CyberArkAimService.GetPassword(parameter);

				// A null result is logged and shown, then raised as a cancel so that the catch
				// filter lets it through without a second log.
				if (password is null)
				{
					Managers.LogManager.LogDebug("CyberArkAIM: GetPassword result is null.", DebugLevel.Off);
					Kernel.UIService.ShowErrorMessage(Properties.MsgResources.CyberArkAimUnableToGetTheCredentialPleaseCheckYourSettings);
					throw new UserCancelConnectionException();
				}
					
				UserName = password.Username;
				Password = password.Password;

				return true;
			}
			catch (Exception ex) when (ex is not UserCancelConnectionException)
			{
				Managers.LogManager.LogSilentErrorWithoutErrorHandling(ex);

				return false;
			}
		}
	}
}
