/*
 * Resolves a username and password for a connection from a Hudu password entry. Execute either
 * lets the user pick an entry for the stored server, API key and company, or uses the password ID
 * and name saved on the credentials. HuduManager then fills in the secret. A user cancel reaches
 * the caller, while any other failure is logged silently and returns false. InjectDynamicValue
 * lets an owner's dynamic value replace the stored password ID.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialHuduResolver : CredentialResolver
    {
        public CredentialHuduResolver(CredentialsConnection credentialsConnection) :
            base(credentialsConnection, CredentialResolveMode.Standard)
        {

        }

        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection == null)
                return;

            credentialConnection.PromptForCredential = false;
            credentialConnection.HuduAlwaysPromptPasswordWithList = false;
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            try
            {
                if (CredentialResolveMode == CredentialResolveMode.None)
                    return false;

                base.Execute(credConnection, owner, destination, engine, resolveParameters);

                var cred = credConnection.Credentials;

                if (cred.HuduAlwaysPromptPasswordWithList)
                {
                    var re = Kernel.UIService.ShowSelectHuduEntry(cred.HuduServer, cred.HuduApiKey, cred.HuduCompanyID, cred.HuduCompanyName);

                    // A cancelled picker is raised as a user cancel, so the catch below rethrows
                    // it instead of logging it.
                    if (re.Cancel)
                        throw new UserCancelConnectionException();

                    // Only the name, company ID and ID come from the picked entry. GetPassword
                    // fills this object, and UserName and Password are read back from it.
                    var huduCred = new HuduCredential(re.Name, string.Empty, string.Empty, re.CompanyID, re.ID);

                    // A false result from GetPassword is treated like a user cancel, so the
                    // connection stops instead of going on without a password.
                    if (!HuduManager.GetPassword(cred.HuduServer, cred.HuduApiKey, huduCred))
                        throw new UserCancelConnectionException();

                    UserName = huduCred.Username;
                    Password = huduCred.Password;

                }
                else
                {
                    var huduCred = new HuduCredential(cred.HuduPasswordName, string.Empty, string.Empty, cred.HuduCompanyID, cred.HuduPasswordID);

                    if (!HuduManager.GetPassword(cred.HuduServer, cred.HuduApiKey, huduCred))
                        throw new UserCancelConnectionException();

                    UserName = huduCred.Username;
                    Password = huduCred.Password;
                }

                return true;
            }
            catch (Exception ex)
            {
                // User cancels pass through unchanged. Every other exception is logged silently,
                // and the resolve fails with false.
                if (ErrorManager.IsException<UserCancelConnectionException>(ex))
                    throw;

                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return false;
            }
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // A dynamic value on the connection suppresses the prompt. Otherwise the flag on the
            // resolver's own credentialsConnection decides, not the passed connection.
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
                return false;

            return credentialsConnection.HuduAlwaysPromptPasswordWithList;
        }

        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
                return false;

            var dvField = GetCredentialDynamicValue(owner, destination);

            if (string.IsNullOrEmpty(dvField))
                return false;

            // Both prompt flags are cleared along with the ID, so Execute fetches this exact entry
            // instead of opening the list picker.
            credentialConnection.Credentials.HuduPasswordID = dvField;
            credentialConnection.Credentials.PromptForCredential = false;
            credentialConnection.Credentials.HuduAlwaysPromptPasswordWithList = false;

            return true;
        }
    }
}
