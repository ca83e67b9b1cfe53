/*
 * Configures an SCP client from an entry's SCP settings and opens it in the embedded file-transfer
 * view. Private key data comes first: an override user name, the key file or inline key, and a
 * passphrase that may be asked for in a sheet. Host, port, user, password, proxy and server type
 * follow. Any exception during setup is logged and yields no view.
 */
using System;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof (NativeScpConnectionTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof (NativeScpConnectionTypeDescriptor), false)]
    public class EmbeddedScpConnector : EmbeddedConnector
    {
        public EmbeddedScpConnector()
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            try
            {
                // The key, credential and proxy settings below fill this client before it is
                // handed to the view.
                ScpClient client = new ScpClient {TransferBufferSize = 20000};
                Connection connection = result.Connection;
                DataPrivateKey key = connection.Scp.ToPrivateKey();
                // A null key skips all key handling, leaving only password authentication
                // settings.
                if (key != null)
                {
                    if (!string.IsNullOrEmpty(key.PrivateKeyOverrideUsername))
                    {
                        // Writes onto the entry, so the User assignment further down sends the
                        // key's override name.
                        connection.Scp.UserName = key.PrivateKeyOverrideUsername;
                    }

                    if (!string.IsNullOrEmpty(key.PrivateKeyPassPhrase))
                    {
                        // A stored passphrase turns prompting off. For example, a key with a
                        // passphrase and the prompt flag set uses the stored passphrase and shows
                        // no sheet.
                        key.PrivateKeyPromptForPassPhrase = false;
                    }

                    // Exactly one of key path and key data is filled: File keys use the path,
                    // every other type uses the inline data, and the unused one is blanked.
                    if (key.PrivateKeyType == PrivateKeyType.File)
                    {
                        client.SshKeyPath = key.PrivateKeyFileName;
                        client.SshKeyData = string.Empty;
                    }
                    else
                    {
                        client.SshKeyPath = string.Empty;
                        client.SshKeyData = key.PrivateKeyData;
                    }

                    // When the chosen source is empty, such as a File key with no file name, no
                    // passphrase is set or asked for.
                    if (!string.IsNullOrEmpty(client.SshKeyPath) || !string.IsNullOrEmpty(client.SshKeyData))
                    {
                        if (!string.IsNullOrEmpty(key.PrivateKeyPassPhrase) || key.PrivateKeyPromptForPassPhrase)
                        {
                            string passphrase = key.PrivateKeyPassPhrase;

                            // The prompt replaces any stored passphrase, but it only runs when
                            // none was stored, because of the earlier reset.
                            if (key.PrivateKeyPromptForPassPhrase)
                            {
                                PrivateKeyPassphraseViewController promptForPassphrase =
                                    new PrivateKeyPassphraseViewController();
                                DialogHelper.RunSheetForController(promptForPassphrase);
                                passphrase = promptForPassphrase.Passphrase;
                            }

                            // An empty passphrase, whether stored or answered, leaves
                            // SshKeyPassword unset.
                            if (!string.IsNullOrEmpty(passphrase))
                            {
                                client.SshKeyPassword = passphrase.ToSecretString();
                            }
                        }
                    }
                }

                // The entry's verbose level is narrowed to short for the client.
                client.VerboseLevel = (short) connection.Scp.VerboseLevel;
                client.IsShowingHiddenFiles = connection.Scp.ShowHiddenFiles;
                client.Host = connection.Scp.Host;
                client.Port = connection.Scp.Port;
                // Set after the possible key override, so the override user name wins over the
                // entry's own.
                client.User = connection.Scp.UserName;

                // With AlwaysAskForPassword set, no password is given to the client here.
                if (!connection.Scp.AlwaysAskForPassword)
                {
                    SecretString ss = connection.Scp.Password.ToSecretString();
                    client.Password = ss;
                }

                // Proxy settings are copied only when UseProxy is set. Otherwise the client's
                // proxy properties keep their defaults.
                if (connection.Scp.UseProxy)
                {
                    client.ProxyHost = connection.Scp.ProxyUrl;
                    client.ProxyUser = connection.Scp.ProxyUserName;
                    SecretString ss = connection.Scp.ProxyPassword.ToSecretString();
                    client.ProxyPassword = ss;
                    client.ProxyPort = connection.Scp.ProxyPort;

                    // Socks4, Socks5 and Http map one to one. Any other tunnel type gives
                    // PROXY_TYPE_NONE even though UseProxy is true.
                    switch (connection.Scp.ProxyType)
                    {
                        case ProxyTunnelType.Socks4:
                            client.ProxyType = Daldevel.Protocols.ProxyType.Socks4;
                            break;
                        case ProxyTunnelType.Socks5:
                            client.ProxyType = Daldevel.Protocols.ProxyType.Socks5;
                            break;
                        case ProxyTunnelType.Http:
                            client.ProxyType = Daldevel.Protocols.ProxyType.Http;
                            break;
                        default:
                            client.ProxyType = Daldevel.Protocols.ProxyType.PROXY_TYPE_NONE;
                            break;
                    }
                }

                // This version's clients know only the remote shell's kind, detected here whichever
                // server type the entry names.
                switch (result.Connection.Scp.ServerType)
                {
                    case ProtocolsServerType.Sftp:
                        client.ServerType = Daldevel.Protocols.ServerType.AUTO;
                        break;
                    case ProtocolsServerType.Ftp:
                        client.ServerType = Daldevel.Protocols.ServerType.AUTO;
                        break;
                    default:
                        client.ServerType = Daldevel.Protocols.ServerType.AUTO;
                        break;
                }

                // The view takes the configured client together with the entry's local path and
                // logging options.
                return new EmbeddedFtpNativeViewController(result, client, connection.Scp.LocalPath,
                    connection.Scp.ShowLogs, connection.Scp.LogToFile, connection.Scp.LogPath);
            }
            catch (Exception ex)
            {
                // Failures anywhere above, including the passphrase sheet, end here with no view.
                LogManager.LogError(ex);
                return null;
            }
        }
    }
}
