/*
 * Resolves a connection's username and password from a Zoho Vault account. Execute stops early in
 * Never mode, runs the base resolution, and may prompt for the vault password. It then initializes
 * the vault and picks the account, either from a selection list or by the stored account ID, and
 * copies its credentials into UserName and Password. InjectDynamicValue can swap in an account ID
 * taken from the owner, which also turns off list prompting. Cancellations, lookup failures and
 * exceptions return false.
 */
using System;
using PasswordManagerAccess.ZohoVault;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialZohoVaultResolver : CredentialResolver
    {
        /// <summary>
        /// New resolvers start in Mandatory mode.
        /// </summary>
        public CredentialZohoVaultResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Mandatory)
        {
        }

        /// <summary>
        /// Only the list prompt is cleared; the password prompt flag is left as is, and a null
        /// connection is ignored.
        /// </summary>
        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection == null)
            {
                return;
            }

            credentialConnection.ZohoVaultAlwaysPromptWithList = false;
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            try
            {
                if (CredentialResolveMode == CredentialResolveMode.Never)
                {
                    return false;
                }

                // The base steps run first, with null passed for the open-connection parameters.
                base.Execute(credConnection, owner, destination, engine, resolveParameters, null);

                var thisCreds = credConnection.Credentials;

                //Get Zoho vault password and request it if needed
                var zohoVaultPassword = thisCreds.ZohoVaultPassword;

                // A prompted password replaces the stored one for this run only; cancelling the
                // login aborts with false.
                if (thisCreds.ZohoVaultAlwaysPromptForPassword)
                {
                    var loginRes = UIService.ShowZohoLogin();
                    if (loginRes.Cancel)
                        return false;
                    zohoVaultPassword = loginRes.Password;
                }

                // The vault must initialize before either the selection list or the ID lookup
                // below can be used.
                if (!ZohoVaultService.InitializeVault(thisCreds.ZohoVaultUsername, zohoVaultPassword, thisCreds.ZohoVaultPassphrase))
                    return false;

                Account account;

                // The list prompt takes priority over the stored account ID.
                if (thisCreds.ZohoVaultAlwaysPromptWithList)
                {
                    var slectedAccount = UIService.ShowSelectZohoVaulEntry(thisCreds.ZohoVaultUsername, zohoVaultPassword, thisCreds.ZohoVaultPassphrase);
                    if (slectedAccount.Canceled)
                        return false;
                    account = slectedAccount.Account;
                }
                else
                {
                    account = ZohoVaultService.GetAccount(thisCreds.ZohoVaultAccountID);
                }

                // Reached when the stored ID matches no account or the selection yielded none; the
                // log uses the stored account name.
                if (account == null)
                {
                    LogManager.LogSilentError("Unable to find account information in Zoho Vault : " + thisCreds.ZohoVaultAccountName, true);
                    ShowMessage(MsgResources.UnableToLoadZohoVaultEntryHasItBeenDeleted);
                    return false;
                }

                UserName = account.Username;
                Password = account.Password;
                return true;
            }
            catch (Exception e)
            {
                // Any exception shows a generic message, is logged and yields false.
                ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                Managers.LogManager.LogSilentErrorWithoutErrorHandling(e);
                return false;
            }
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // A dynamic value supplies the account ID, so no prompt is reported even if the prompt
            // flags are set.
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
                return false;
            return credentialsConnection.ZohoVaultAlwaysPromptForPassword || credentialsConnection.ZohoVaultAlwaysPromptWithList;
        }

        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner,
            CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null)
                return false;
            if (!Managers.CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
                return false;
            var dynamicValue = GetCredentialDynamicValue(owner, destination);
            if (string.IsNullOrEmpty(dynamicValue))
                return false;
            // Execute then looks the account up by this ID, because list prompting is switched off
            // on the next line.
            credentialConnection.Credentials.ZohoVaultAccountID = dynamicValue;
            credentialConnection.Credentials.ZohoVaultAlwaysPromptWithList = false;
            return true;
        }
    }
}
