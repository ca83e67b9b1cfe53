/*
 * Resolves a username and password from a password manager account when a connection opens.
 * Execute logs in through StickyPasswordService with the stored master password or one typed at a
 * prompt. It takes the account from a selection dialog or from the entry's stored account ID and
 * username, then copies the first credential with a matching username. Every failure returns
 * false, and unexpected exceptions are shown as a generic error and logged. InjectDynamicValue
 * fills the account ID and username from an "accountId||username" value and turns off the list
 * prompt, so Execute skips the list dialog.
 */
using System;
using System.Linq;
using Daldevel.Hub.Framework.ApiClient.Models;
using Daldevel.Hub.Framework.Core.Pedm;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialStickyPasswordResolver : CredentialResolver
    {
        public CredentialStickyPasswordResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Interactive)
        {
        }

        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection == null)
            {
                return;
            }

            // Only the list prompt is cleared. The always-ask-for-password flag stays as it was.
            credentialConnection.StickyPasswordAlwaysPromptWithList = false;
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine,
            CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            try
            {
                if (CredentialResolveMode == CredentialResolveMode.None)
                    return false;

                base.Execute(credConnection, owner, destination, engine, resolveParameters);

                var credentialConnection = credConnection.Credentials;
                var stickyPassword = credentialConnection.StickyPasswordPassword;

                // A typed password replaces the stored one for this run only and is never written
                // back to the entry.
                if (credentialConnection.StickyPasswordAlwaysPromptForPassword)
                {
                    var loginResult = UIService.ShowStickyPasswordLogin();
                    if (loginResult.Canceled)
                        return false;

                    stickyPassword = loginResult.Password;
                }
                
                // Login comes before GetAccounts and GetAccount. A failed login returns false with
                // no message here.
                if (!StickyPasswordService.Initialize(credentialConnection.StickyPasswordUsername, stickyPassword))
                {
                    return false;
                }

                long accountId;
                string username;

                if (credentialConnection.StickyPasswordAlwaysPromptWithList)
                {
                    // The list needs a user, so outside Interactive mode this path returns false
                    // instead of prompting.
                    if (CredentialResolveMode != CredentialResolveMode.Interactive)
                        return false;

                    var result = UIService.ShowSelectStickyPasswordEntry(credentialConnection.StickyPasswordUsername, stickyPassword, StickyPasswordService.GetAccounts(), credentialConnection.StickyPasswordAccountName);
                    if (result.Canceled)
                        return false;

                    accountId = result.AccountId;
                    username = result.CredentialUsername;
                }
                else
                {
                    accountId = credentialConnection.StickyPasswordAccountId;
                    username = credentialConnection.StickyPasswordCredentialUsername;
                }

                var account = StickyPasswordService.GetAccount(accountId);

                if (account == null)
                {
                    return false;
                }

                // Usernames are compared exactly, case included. The first match wins, and no
                // match returns false.
                foreach (var credential in account.Credentials)
                {
                    if (credential.Username != username) continue;
                    UserName = credential.Username;
                    Password = credential.Password;
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return false;
            }
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // A dynamic value means the account was injected, so no prompt is reported. Otherwise
            // either prompt flag on this resolver's connection counts.
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
                return false;

            return credentialsConnection.StickyPasswordAlwaysPromptForPassword || credentialsConnection.StickyPasswordAlwaysPromptWithList;
        }

        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
                return false;

            var id = GetCredentialDynamicValue(owner, destination);
            if (string.IsNullOrEmpty(id))
                return false;

            // The value must split on "||" into exactly two parts: "42||admin" gives account 42
            // and user admin, while "42" alone or "1||a||b" is rejected.
            var credentialId = id.Split(new[] {"||"}, StringSplitOptions.None);

            if (credentialId.Count() != 2)
                return false;

            var accountId = credentialId[0];
            var username = credentialId[1];

            // A non-numeric account ID is rejected, so that part must be a whole
            // number.
            long parsedAccountId;
            if (!long.TryParse(accountId, out parsedAccountId))
                return false;

            credentialConnection.Credentials.StickyPasswordAccountId = parsedAccountId;
            credentialConnection.Credentials.StickyPasswordCredentialUsername = username;

            //Since we are already injecting the entry id, we should not prompt for entry.
            credentialConnection.Credentials.StickyPasswordAlwaysPromptWithList = false;

            return true;
        }
    }
}
