/*
 * Resolves a connection's user name, domain and password from an external password vault manager.
 * Execute first checks that the manager is present, then picks an entry id: either the user
 * chooses one from a list or the connection's stored id is used. If the manager is not running,
 * that id is looked up as a connection in the data source instead. Otherwise the credentials are
 * read from the proxy's item data, whose lines hold user name, password and domain in that order.
 * InjectDynamicValue can replace the stored id beforehand, and it turns off the list prompt so
 * Execute uses the injected id.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialPasswordVaultManagerResolver : CredentialResolver
    {
        /// <summary>
        /// Every instance starts in Resolve mode, which is the only mode in which Execute may show
        /// the entry list.
        /// </summary>
        public CredentialPasswordVaultManagerResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Resolve)
        {
            
        }

        public override bool Execute(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            // The status is only checked after the entry id is chosen, so the list prompt can
            // appear even when the manager turns out not to be running.
            PVMManager.PasswordVaultManagerStatus status = PVMManager.EnsureIsPresent();

            String passwordVaultManagerUuid = string.Empty;

            if (credentialConnection.PasswordVaultManagerAlwaysPromptWithList)
            {
                //let the passwordvaultmanager handle the GUI and show the credential list
                if (CredentialResolveMode != CredentialResolveMode.Resolve)
                {
                    return false;
                }

                string uuid = Kernel.UIService.ShowSelectPasswordVaultManagerEntry();

                if (!string.IsNullOrEmpty(uuid))
                {
                    passwordVaultManagerUuid = uuid;
                }
                else
                {
                    // A null or empty selection counts as the user cancelling, and the exception
                    // ends the connection attempt.
                    throw new UserCancelConnectionException();
                }
            }
            else
            {
                passwordVaultManagerUuid = credentialConnection.PasswordVaultManagerUuid;
            }

            if (status == PVMManager.PasswordVaultManagerStatus.NotRunning)
            {
                //try to find in the data source if the connection exists as is
                if (AttempToCatchCredentialFromDataSource(passwordVaultManagerUuid))
                {
                    return true;
                }

                ShowErrorMessage(MsgResources.UnableToFindPasswordVaultManager);
                return false;
            }
            if (status == PVMManager.PasswordVaultManagerStatus.UserAbort)
            {
                return false;
            }

            // Warnings are suppressed outside Resolve mode.
            string selectedUserName = VaultCommunicatorResolveUserName(passwordVaultManagerUuid, CredentialResolveMode != CredentialResolveMode.Resolve);

            // When no user name comes back, the existing credentials are left untouched, yet the
            // method still reports success.
            if (!string.IsNullOrEmpty(selectedUserName))
            {
                UserName = selectedUserName;
                Domain = VaultCommunicatorResolveDomain(passwordVaultManagerUuid);
                Password = VaultCommunicatorResolvePassword(passwordVaultManagerUuid);
            }
            
            if (credentialConnection.PasswordVaultManagerAutoClose)
            {
                // The manager is stopped only when PVMManager.PVMStartedLocally is true.
                if (PVMManager.PVMStartedLocally)
                {
                    PVMManager.StopPVM();
                }
            }

            return true;
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // A dynamic value supplies the entry id through InjectDynamicValue, so no list prompt
            // is needed.
            if(!string.IsNullOrEmpty(connection.CredentialDynamicValue))
                return false;

            // This reads the resolver's own credentialsConnection field, not the connection passed
            // in.
            return credentialsConnection.PasswordVaultManagerAlwaysPromptWithList;
        }

        public override void InjectDynamicValue(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            string value = GetCredentialDynamicValue(owner, destination);

            // Nothing changes unless both objects exist and the dynamic value is non-empty.
            if (owner == null || credentialConnection == null || string.IsNullOrEmpty(value)) return;

            credentialConnection.PasswordVaultManagerUuid = value;
            credentialConnection.PasswordVaultManagerAlwaysPromptWithList = false;
        }


        /// <summary>
        /// Each resolve helper fetches the item data again. Its lines are user name, password and
        /// domain, so "bob", "secret", "corp" joined by Environment.NewLine gives domain "corp".
        /// </summary>
        private static String VaultCommunicatorResolveDomain(String uuid)
        {
            try
            {
                string result = PasswordVaultManagerCredentialCommunicator.Proxy.GetItemData(uuid);
                if (string.IsNullOrEmpty(result))
                {
                    return string.Empty;
                }

                string[] resultSplit = result.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

                // With fewer than three lines there is no domain, and an empty string is returned.
                if (resultSplit.Length > 2)
                {
                    return resultSplit[2];
                }
            }
            catch(System.Runtime.Remoting.RemotingException){}

            return string.Empty;
        }

        private static String VaultCommunicatorResolvePassword(String uuid)
        {
            try
            {

                string result = PasswordVaultManagerCredentialCommunicator.Proxy.GetItemData(uuid);
                if (string.IsNullOrEmpty(result))
                {
                    return String.Empty;
                }

                string[] resultSplit = result.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

                // In the same example, index 1 gives "secret"; a single-line result yields an
                // empty password.
                if (resultSplit.Length > 1)
                {
                    return resultSplit[1];
                }
            }
            catch(System.Runtime.Remoting.RemotingException){}

            return string.Empty;
        }

   

        /// <summary>
        /// Empty item data and a remoting failure produce two different warnings, and both are
        /// shown only when doNotShowErrorMessage is false.
        /// </summary>
        private static string VaultCommunicatorResolveUserName(string uuid, bool doNotShowErrorMessage)
        {
            try
            {
                string result = PasswordVaultManagerCredentialCommunicator.Proxy.GetItemData(uuid);
                if (string.IsNullOrEmpty(result))
                {
                    if (!doNotShowErrorMessage)
                    {
                        Kernel.UIService.ShowWarningMessage(MsgResources.UnableToFindThePasswordVaultManagerEntry, false);
                    }
                    return string.Empty;
                }
                string[] resultSplit = result.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                // Split always returns at least one element, so data with no line break is taken
                // whole as the user name.
                return resultSplit[0];
            }
            catch (System.Runtime.Remoting.RemotingException)
            {
                if (!doNotShowErrorMessage)
                {
                    Kernel.UIService.ShowWarningMessage(MsgResources.UnableToFindPasswordVaultManager, false);
                }
            }


            return string.Empty;
        }

        /// <summary>
        /// When a connection matches the id, all three credentials are copied from it and true is
        /// returned; otherwise nothing is set.
        /// </summary>
        private bool AttempToCatchCredentialFromDataSource(string passwordVaultManagerUuid)
        {
            Connection connection = Kernel.ConnectionService.FindConnection(passwordVaultManagerUuid);
            if (connection == null)
            {
                return false;
            }

            UserName = Kernel.ConnectionService.ExtractUserName(connection, true);
            Domain = Kernel.ConnectionService.ExtractDomain(connection, true);
            Password = Kernel.ConnectionService.ExtractPassword(connection, true);

            return true;
        }
    }
}
