/*
 * Builds RSA SecurID credentials, and only in interactive mode. The username and PIN come from the
 * entry or from the user's My Account settings. The password is the PIN followed by a one-time
 * code typed into a prompt. When My Account settings hold no username, the settings dialog opens
 * and the settings are read again before use. Canceling either dialog, or entering an empty code,
 * makes Execute return false without setting UserName or Password here.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialRSASecurIDResolver : CredentialResolver
    {
        public CredentialRSASecurIDResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Interactive)
        {
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            if (this.CredentialResolveMode == CredentialResolveMode.Disabled)
            {
                return false;
            }

            // Any mode other than Interactive fails here, since the one-time code is only obtained
            // through a prompt.
            if (this.CredentialResolveMode != CredentialResolveMode.Interactive)
            {
                return false;
            }

            base.Execute(credConnection, owner, destination, engine, resolveParameters);

            var credentialsConnection = credConnection.Credentials;

            string username = credentialsConnection.RSASecurIDUsername;
            string pin = credentialsConnection.RSASecurIDPin;

            // The policy flag overrides the entry's choice, so the entry's own username and PIN
            // are kept.
            if (credentialsConnection.RSASecurIDUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                DataSourceUserSettings userSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.RSASecurIDSaveLocation, engine);

                if (string.IsNullOrEmpty(userSettings.RSASecurIDUsername))
                {
                    // Opens the settings dialog when no username is stored there. The values are
                    // then read from the settings fetched again after the dialog closes.
                    if (Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.RSASecurID, engine) == false)
                    {
                        return false;
                    }

                    userSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.RSASecurIDSaveLocation, engine);
                    
                }

                username = userSettings.RSASecurIDUsername;
                pin = userSettings.RSASecurIDPin;
            }
            
            IRSASecurIDOTPResult otp = Kernel.UIService.ShowRSASecurIDPrompt();
            
            if (otp.Canceled || string.IsNullOrEmpty(otp.OTP))
            {
                return false;
            }

            this.UserName = username;
            // For example, PIN "1234" with code "567890" gives the password "1234567890".
            this.Password = pin + otp.OTP;
            
            return true;
        }
        
        public override bool HasPromptForCredentials(Connection connection)
        {
            // Always true, because every successful Execute shows the one-time code prompt.
            return true;
        }
    }
}
