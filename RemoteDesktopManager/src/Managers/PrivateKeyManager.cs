/*
 * Finds, resolves and converts SSH private keys attached to connections. A connection can point to
 * another private key entry through PrivateKeyConnectionID; ResolvePrivateKey follows that link
 * with overrides applied, recursing until an entry holds its key directly, and ApplyPrivateKey
 * writes the resolved key into the connection and clears the link. FindPrivateKeyInUserVault
 * searches the private vault by name and can fall back to letting the user pick a file-based key.
 * The remaining methods derive a public key text, classify key entries and list the key types
 * excluded from selection.
 */
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Linq;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.Protocols;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PrivateKeyManager
    {
        public static Connection FindPrivateKeyInUserVault(string privateKeyName)
        {
            Connection connection = null;

            var privateVaultSearchParameter = new PrivateVaultSearchParameter();
            privateVaultSearchParameter.SearchString = privateKeyName;
            privateVaultSearchParameter.ConnectionTypes = new ConnectionType[] { ConnectionType.PrivateKey };

            var result = PrivateConnectionManager.FindConnectionIDByName(privateVaultSearchParameter);
            var sessionId = result?.GetConnectionID();

            // A null search result or a blank ID gives null at once, without asking the user
            // anything.
            if (string.IsNullOrWhiteSpace(sessionId))
            {
                return null;
            }

            // An ID equal to Guid.Empty counts as a miss, so the user is asked whether to choose
            // another key instead.
            if (sessionId == Guid.Empty.ToString())
            {
                if (UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.UnableToFindThePrivateKeyXDoYouWantToSelectAnotherPrivateKey, privateKeyName)) == DialogResult.Yes)
                {
                    // Only private key entries stored as files with a key type other than None are
                    // offered; answering No leaves the result null.
                    var sshKeys = PrivateConnectionManager.Connections.Where(x => x.ConnectionType == ConnectionType.PrivateKey && x.Credentials.CredentialType == CredentialResolverConnectionType.File && x.Credentials.PrivateKeyType != PrivateKeyType.None).ToArray();
                    connection = UIService.SelectCredential(null, sshKeys, null, true, false, true, true, true, true, false);
                }
            }
            else
            {
                connection = EngineCurrencyManager.DataSourceEngine.FindConnection(sessionId);
            }

            return connection;
        }

        public static void ApplyPrivateKey(Connection connection)
        {
            if (connection is null)
            {
                return;
            }

            if (string.IsNullOrEmpty(connection.PrivateKeyConnectionID))
            {
                return;
            }

            // The key must be resolved before the link is cleared, because ResolvePrivateKey
            // follows PrivateKeyConnectionID to find it.
            var privateKey = ResolvePrivateKey(connection);
            ConnectionTypeManager.SetPrivateKey(connection, privateKey);
            // Clearing the ID makes a second call return early without doing anything.
            connection.PrivateKeyConnectionID = string.Empty;
        }

        public static string GetPublicKeyFromPrivateKey(string privateKey, string passPhrase, bool promptForPassPhrase)
        {
            var converter = new KeyConverter();
            try
            {
                SecretString passphraseSecret = passPhrase is null ? null : SecretStringUtils.FromString(passPhrase);
                var completionCode = converter.Set(privateKey, passphraseSecret);

                // The user is prompted only when the caller allows it, the key needs a password
                // and no passphrase was given; a supplied but wrong passphrase is not prompted for
                // again and ends in an empty result.
                if (promptForPassPhrase && completionCode == CompletionCode.FAIL_NEED_PASSWORD && string.IsNullOrEmpty(passPhrase))
                {
                    var result = UIService.ShowPrivateKeyPassphrase(privateKey);

                    if (result.Canceled)
                    {
                        // Cancelling returns the same empty string as any conversion failure, so
                        // callers cannot tell the two apart.
                        return string.Empty;
                    }

                    passphraseSecret = result.Passphrase is null ? null : SecretStringUtils.FromString(result.Passphrase);
                    completionCode = converter.Set(privateKey, passphraseSecret);
                }

                if (completionCode != CompletionCode.SUCCESS)
                {
                    LogManager.LogDebug(@"GetPublicKeyFromPrivateKey - Set converter failed with completetion code : " + completionCode, DebugLevel.Error);
                    return string.Empty;
                }

                completionCode = converter.MakePublicText();
                if (completionCode != CompletionCode.SUCCESS)
                {
                    LogManager.LogDebug(@"GetPublicKeyFromPrivateKey - Get public key from private key failed with completetion code : " + completionCode, DebugLevel.Error);
                    return string.Empty;
                }

                return converter.GetKeyText();
            }
            finally
            {
                // Runs on every return path, including the cancel and failure returns, so the
                // converter is always closed.
                converter.Close();
            }
        }

        public static bool IsExternalCredential(Connection connection)
        {
            if (connection is null)
            {
                return false;
            }

            // True only for private key entries backed by Secret Server or the password hub in
            // password mode, or by Keeper Secrets Manager with a Keeper key type other than None.
            return connection.ConnectionType == ConnectionType.PrivateKey && 
                   (((connection.Credentials.CredentialType == CredentialResolverConnectionType.SecretServer || connection.Credentials.CredentialType == CredentialResolverConnectionType.DaldevelPasswordHub ) && connection.Credentials.SecretServerCredentialMode == SecretServerCredentialMode.Password) ||
                    (connection.Credentials.CredentialType == CredentialResolverConnectionType.KeeperSecretsManager && connection.Credentials.KeeperPrivateKeyType != KeeperPrivateKeyType.None));
        }

        public static DataPrivateKey ResolvePrivateKey(Connection connection)
        {
            if (connection is null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(connection.PrivateKeyConnectionID))
            {
                return ConnectionTypeManager.GetPrivateKey(connection);
            }

            // Overrides are applied to the result of Copy, not to the entry found by the engine; a
            // link target that cannot be found yields null.
            var newConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.PrivateKeyConnectionID)?.Copy(null);
            if (newConnection is null)
            {
                return null;
            }

            ConnectionOverrideManager.ApplyOverride(newConnection, OverrideMode.ClearAndApplyIfNotEmpty, true, null);
            // Recursion continues while each linked entry has its own link, e.g. A links to B and
            // B links to C, so C's key is returned by GetPrivateKey.
            return ResolvePrivateKey(newConnection);
        }

        public static DataPrivateKey ResolvePrivateKey(Connection connection, string privateKeyConnectionId)
        {
            if (connection is null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(privateKeyConnectionId))
            {
                return ConnectionTypeManager.GetPrivateKey(connection);
            }

            // Unlike the other overload, the found entry gets no overrides at this level, and the
            // passed connection is used only when the ID is empty.
            return ResolvePrivateKey(EngineCurrencyManager.DataSourceEngine.FindConnection(privateKeyConnectionId));
        }
        
        public static bool SupportPrivateKey(Connection connection)
        {
            if (connection is null)
            {
                return false;
            }
            var connType = ConnectionTypeManager.Find(connection);

            if (connType is null)
            {
                return false;
            }

            // Connection types that declare private key support pass; otherwise only file-based
            // private key entries do.
            if (connType.SupportPrivateKey)
            {
                return true;
            }

            return connection.ConnectionType == ConnectionType.PrivateKey && connection.Credentials.CredentialType == CredentialResolverConnectionType.File;
        }

        /// <summary>
        /// The key types an entry's key selector leaves out: credential repositories in the private
        /// vault unless the data source allows them there, and the personal key when policy disables it.
        /// </summary>
        public static PrivateKeyType[] GetExludedKeyTypes(bool isPrivate)
        {
            var excluded = new System.Collections.Generic.List<PrivateKeyType>();

            if (isPrivate && !ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault)
            {
                excluded.Add(PrivateKeyType.Link);
            }

            if (PolicyManager.Policy.DisableMyPersonalPrivateKey)
            {
                excluded.Add(PrivateKeyType.MyDefault);
            }

            // For example, a private vault entry where repositories are disallowed and the
            // personal key is disabled gives [Link, MyDefault], while a non-private entry with the
            // personal key allowed gives an empty array.
            return excluded.ToArray();
        }
    }
}
