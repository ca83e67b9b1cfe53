/*
 * Retrieves a login, and optionally a one-time code, from a Passwordstate server. Execute checks
 * the server settings and asks the user to pick a password list and then a password while the
 * reader still flags them as needed. It then fetches the password and copies the user name,
 * password and, if chosen, the domain to the resolver. InjectDynamicValue fills both ids from an
 * override value and turns prompting off. The two static prompt methods return the id picked in
 * the matching dialog.
 */
using System;
using Daldevel;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialPasswordstateResolver : CredentialResolver
    {
        public CredentialPasswordstateResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.ConnectionOpen)
        {
        }

        public static int PromptForPassword(CredentialsConnection credential)
        {
            return UIService.ShowSelectPasswordstatePasswordEntry(credential);
        }

        public static int PromptForPasswordList(CredentialsConnection credential)
        {
            return UIService.ShowSelectPasswordstatePasswordListEntry(credential);
        }

        /// <summary>
        /// Only the generic prompt flag is reset; a null connection is ignored.
        /// </summary>
        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection != null)
            {
                credentialConnection.PromptForCredential = false;
            }
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            if (CredentialResolveMode == CredentialResolveMode.None)
                return false;

            base.Execute(credConnection, owner, destination, engine, resolveParameters);

            var credentialConnection = credConnection.Credentials;
            using (var passwordstateReader = new PasswordstateReader(credentialConnection))
            {
                // Settings are unusable when no web URL is set, or when no API key is set in REST
                // mode; other API modes may go on without a key. In either case false is returned
                // after the message.
                if (string.IsNullOrEmpty(credentialConnection.PasswordstateWebUrl) ||
                    (string.IsNullOrEmpty(credentialConnection.PasswordstateAPIKey) && ApiModeRequiresKey(credentialConnection.PasswordstateAPIMode)))
                {
                    UIService.ShowErrorMessage(MsgResources.UnableToConnectToPasswordstateServerPleaseVerifySettingsAndTryAgain, false);
                    return false;
                }

                // The reader flag is checked again after the chosen id is stored; if it is still
                // set, resolution stops with false. Choosing a new list resets the password id to
                // -1, dropping any password picked from the previous list.
                if (passwordstateReader.PromptForPasswordList)
                {
                    credentialConnection.PasswordstatePasswordListID = PromptForPasswordList(credentialConnection);
                    if (passwordstateReader.PromptForPasswordList)
                        return false;
                    credentialConnection.PasswordstatePasswordID = -1;
                }

                if (passwordstateReader.PromptForPassword)
                {
                    credentialConnection.PasswordstatePasswordID = PromptForPassword(credentialConnection);
                    if (passwordstateReader.PromptForPassword)
                        return false;
                }

                var passwordstatePassword = passwordstateReader.GetPassword();
                if (passwordstatePassword == null)
                    return false;

                // Domain comes from GenericField1 only when the connection opts in; otherwise
                // Domain is left as it was.
                if (credentialConnection.PasswordstateGetDomainFromGenericFields)
                    Domain = passwordstatePassword.GenericField1;

                UserName = passwordstatePassword.Username;
                // The secure password is converted to a plain string for the resolver.
                Password = StringUtils.FromSecureString(passwordstatePassword.SecurePassword);

                var passwordstateOtp = passwordstateReader.GetOTP();

                // GetOTP is called in every case, but a code is attached only when OTP retrieval
                // is allowed and the server returned a non-empty code.
                if (credentialConnection.AllowOTPRetrieval &&
                    !string.IsNullOrEmpty(passwordstateOtp?.OTP))
                {
                    OTPInfo = new OTPInfo()
                    {
                        Code = passwordstateOtp.OTP
                    };
                }

                return true;
            }
        }

        /// <summary>
        /// Override format is "listId|passwordId"; for example, "12|345" sets list 12 and password
        /// 345 and turns prompting off. The list id is stored before the password id is parsed, so
        /// "12|abc" returns false but leaves list 12 set.
        /// </summary>
        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
                return false;

            var credentialDynamicValue = GetCredentialDynamicValue(owner, destination);
            if (string.IsNullOrEmpty(credentialDynamicValue))
                return false;

            //This function only has to deal with its own connection, other types are implemented in their dedicated Credential Resolver.
            var splittedCredentialDynamicValue = credentialDynamicValue.Split('|');

            if (splittedCredentialDynamicValue.Length != 2)
                return false;

            if (!int.TryParse(splittedCredentialDynamicValue[0], out var passwordListID))
                return false;

            credentialConnection.Credentials.PasswordstatePasswordListID = passwordListID;

            if (!int.TryParse(splittedCredentialDynamicValue[1], out var passwordID))
                return false;

            credentialConnection.Credentials.PasswordstatePasswordID = passwordID;
            credentialConnection.Credentials.PromptForCredential = false;

            return true;
        }

        /// <summary>
        /// Only the REST API mode needs a key.
        /// </summary>
        private bool ApiModeRequiresKey(PasswordStateApiMode apiMode)
        {
            return apiMode == PasswordStateApiMode.Rest;
        }
    }
}
