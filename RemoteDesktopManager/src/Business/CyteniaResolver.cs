/*
 * Resolves a username and password from a Cytenia account after logging in to the credential's
 * workspace. Execute gets the account either from a list the user picks from or by the stored
 * account ID, then takes its username and fetches its password by account ID. A refused login or a
 * cancelled picker is thrown as a user cancel and reaches the caller. Other failures are logged
 * silently and return false.
 */
using System;
using Cytenia.SDK.DTOs;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Resolves a username and password from a Cytenia workspace account.
    /// </summary>
    public class CyteniaResolver : CredentialResolver
    {
        public CyteniaResolver(CredentialsConnection credentialsConnection) :
            base(credentialsConnection, CredentialResolveMode.Standard)
        {
            
        }

        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection == null)
                return;

            credentialConnection.PromptForCredential = false;
            credentialConnection.CyteniaAlwaysPromptWithList = false;
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            try
            {
                Account account;

                if (CredentialResolveMode == CredentialResolveMode.None)
                    return false;

                base.Execute(credConnection, owner, destination, engine, resolveParameters);

                var cred = credConnection.Credentials;

                // Login must succeed before any account lookup; a false result ends the resolve as
                // a user cancel.
                if (!CyteniaManager.Login(cred.CyteniaWorkspace))
                    throw new UserCancelConnectionException();

                if (cred.CyteniaAlwaysPromptWithList)
                {
                    var (cancel, act) = Kernel.UIService.ShowSelectCyteniaEntry();

                    if (cancel)
                        throw new UserCancelConnectionException();

                    account = act;
                }
                else
                {
                    // Task.Run with .Result blocks this thread until the lookup finishes on the
                    // thread pool.
                    account = Task.Run(() => CyteniaManager.GetAccount(cred.CyteniaAccountID)).Result;
                }

                // A missing account fails the resolve quietly, without logging or cancelling.
                if (account == null)
                    return false;

                UserName = account.Username;
                Password = Task.Run(() => CyteniaManager.GetPassword(account.Id)).Result;

                return true;
            }
            catch (Exception ex)
            {
                if (ErrorManager.IsException<UserCancelConnectionException>(ex))
                    throw;
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return false;
            }
        }
        
        public override bool HasPromptForCredentials(Connection connection)
        {
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
                return false;

            // A dynamic value on the connection suppresses the prompt; otherwise the resolver's
            // own credentialsConnection decides.
            return credentialsConnection.CyteniaAlwaysPromptWithList;
        }

        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            var dvField = GetCredentialDynamicValue(owner, destination);

            if (owner == null || credentialConnection == null || string.IsNullOrEmpty(dvField))
                return false;

            // Only the account ID is replaced. CyteniaAlwaysPromptWithList is left as it was, so a
            // credential set to prompt with a list still shows the picker in Execute.
            credentialConnection.Credentials.CyteniaAccountID = dvField;

            return true;
        }
    }
}
