/*
 * Resolves credentials from a RoboForm account. It signs in with the entry's email and a master
 * password, then picks an account by name. The username, password and optional domain are read
 * from that account through the configured field keys. The master password can be prompted at each
 * use, and the account can be chosen from a list instead of the stored name. InjectDynamicValue
 * lets the owner supply the account name directly, which also turns the list prompt off. Any
 * exception inside Execute shows a generic error, is logged, and yields false.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using PasswordManagerAccess.RoboForm;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialRoboFormResolver : CredentialResolver
    {
        public CredentialRoboFormResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Interactive)
        {
        }

        /// <summary>
        /// Only the list prompt flag is cleared; the password prompt flag is kept. A null entry is
        /// ignored.
        /// </summary>
        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if(credentialConnection == null)
                return;

            credentialConnection.RoboFormAlwaysPromptWithList = false;
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            try
            {
                if (this.CredentialResolveMode == CredentialResolveMode.Disabled)
                {
                    return false;
                }

                base.Execute(credConnection, owner, destination, engine, resolveParameters);

                var credentialsConnection = credConnection.Credentials;
                // This is the stored master password, replaced by the prompted one when the entry
                // asks for it each time.
                string pm = credentialsConnection.RoboFormPassword;

                if (credentialsConnection.RoboFormAlwaysPromptForPassword)
                {
                    var res = Kernel.UIService.SelectRoboFormPassword();

                    if (res.Canceled)
                    {
                        return false;
                    }
                    
                    pm = res.Result;
                }

                // A failed sign-in shows a message naming RoboForm as the source and stops
                // resolution.
                if (!RoboFormManager.Initialize(credentialsConnection.RoboFormEmail, pm))
                {
                    Kernel.UIService.ShowErrorMessage(string.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToRetrieveXCredentials, Properties.BusinessResources.CredentialResolverConnectionType_RoboForm));
                    return false;
                }

                var accountName = credentialsConnection.RoboFormAccountName;

                if (credentialsConnection.RoboFormAlwaysPromptWithList)
                {
                    // The list prompt requires Interactive mode, while the master password prompt
                    // above has no such check.
                    if (this.CredentialResolveMode != CredentialResolveMode.Interactive)
                    {
                        return false;
                    }

                    // The list dialog receives the email, the master password in use, and the
                    // username key.
                    var res = Kernel.UIService.ShowSelectRobotoRepository(credentialsConnection.RoboFormEmail, pm, credentialsConnection.RoboFormUsernameKey);

                    if (res.Canceled)
                    {
                        return false;
                    }
                    
                    accountName = res.Result;
                }

                Account[] accounts = RoboFormManager.GetAccounts();

                // The first account whose name equals accountName wins. With no match, Execute
                // returns false and sets no credentials here.
                foreach (Account a in accounts)
                {
                    if (a.Name == accountName)
                    {
                        this.UserName = RoboFormManager.FindUsernameValue(a, credentialsConnection.RoboFormUsernameKey);
                        this.Password = RoboFormManager.FindPasswordValue(a, credentialsConnection.RoboFormPasswordKey);

                        // The domain key and domain are read from the resolver's own
                        // credentialsConnection field, not from the local variable taken from
                        // credConnection.
                        if (!string.IsNullOrWhiteSpace(this.credentialsConnection.RoboFormDomainKey))
                        {
                            this.Domain = RoboFormManager.FindDomainValue(a, this.credentialsConnection.RoboFormDomainKey);
                        }

                        return true;
                    }
                }

                return false;
            }
            catch (System.Exception ex)
            {
                ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return false;
            }
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // When the connection carries a dynamic value, no prompt is reported whatever the
            // prompt flags say.
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
            {
                return false;
            }

            // This reads the resolver's own credentialsConnection field, not the connection
            // argument.
            return credentialsConnection.RoboFormAlwaysPromptForPassword || credentialsConnection.RoboFormAlwaysPromptWithList;
        }


        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
            {
                return false;
            }

            var dynamicValue = CredentialResolver.GetCredentialDynamicValue(owner, destination);

            // Whitespace-only values are rejected as well, and the entry is then left unchanged.
            if (string.IsNullOrEmpty(dynamicValue) || string.IsNullOrWhiteSpace(dynamicValue))
            {
                return false;
            }

            // The account name on the credential entry is overwritten, and the list prompt is
            // switched off, so Execute looks up this name directly.
            credentialConnection.Credentials.RoboFormAccountName = dynamicValue;
            credentialConnection.Credentials.RoboFormAlwaysPromptWithList = false;

            return true;
        }
    }
}
