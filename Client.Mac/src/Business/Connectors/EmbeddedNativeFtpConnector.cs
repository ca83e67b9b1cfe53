/*
 * Turns a connection's Ftp settings into a ready FtpClient and hands it, with the local path and
 * logging options, to the embedded FTP view controller. It copies transfer, logging, host and
 * login values, maps the security type, and applies the channel flags when a security mode is set.
 * It then sets up at most one proxy: an SSH tunnel when FTP over SSH is on, otherwise an ordinary
 * proxy when UseProxy is set. Any exception while building is logged and yields a null view.
 */
using Client;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using System;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// The connector is registered for the native FTP descriptor under both values of the flag, so
    /// either variant builds the same view.
    /// </summary>
    [ConnectorForConnectionTypeDescriptor(typeof(NativeFtpConnectionTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(NativeFtpConnectionTypeDescriptor), false)]
    public class EmbeddedNativeFtpConnector : EmbeddedConnector
    {
        public EmbeddedNativeFtpConnector()
        {
        }

        /// <summary>
        /// Builds an FTP client with security and proxy settings from the connection's Ftp
        /// settings. Failures are logged and give a null view.
        /// </summary>
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult connectionResult)
        {
            try
            {
                // A new client is created on each call and passed on to the view controller at the
                // end.
                var client = new FtpClient();

                // The buffer size is fixed here and does not come from the connection settings.
                client.TransferBufferSize = 20000;
                
                client.IsPassive = connectionResult.Connection.Ftp.PassiveMode;
                client.VerboseLevel = (short)connectionResult.Connection.Ftp.VerboseLevel;
                client.IsCommandReplyLogEnabled = connectionResult.Connection.Ftp.CommandReplyLogEnabled;

                client.Host = connectionResult.Connection.Ftp.Host;
                client.Port = connectionResult.Connection.Ftp.Port;
                client.User = connectionResult.Connection.Ftp.UserName;
                // When the user must be asked for the password each time, Password is never
                // assigned and keeps the client's default.
                if (!connectionResult.Connection.Ftp.AlwaysAskForPassword)
                {
                    client.Password = connectionResult.Connection.Ftp.Password.ToSecretString();
                }

                // Security
                switch (connectionResult.Connection.Ftp.SecurityType)
                {
                    // The switch has no default branch, so a security value other than these three
                    // leaves Security at the client's initial value.
                    case FtpSecurityType.None:
                        client.Security = Daldevel.Protocols.FtpClient.SecurityType.None;
                        break;
                    case FtpSecurityType.Implicit:
                        client.Security = Daldevel.Protocols.FtpClient.SecurityType.Implicit;
                        break;
                    case FtpSecurityType.Explicit:
                        client.Security = Daldevel.Protocols.FtpClient.SecurityType.Explicit;
                        break;
                }
                // TLS, SSL and channel flags are applied only when some security mode is chosen;
                // with NS_NONE they keep their defaults.
                if (client.Security != FtpClient.SecurityType.None)
                {
                    client.IsTlsEnabled = connectionResult.Connection.Ftp.TLS;
                    client.IsSslEnabled = connectionResult.Connection.Ftp.SSL;
                    client.IsControlChannelClear = connectionResult.Connection.Ftp.ClearCommandChannel;
                    client.IsDataChannelSecure = connectionResult.Connection.Ftp.SecureTransfers;
                }

                // Proxy - SSH 
                if (connectionResult.Connection.Ftp.UseFtpOverSsh)
                {
                    // The key may resolve to null. In that case no key path, data or passphrase is
                    // set and the tunnel has only the SSH username and password.
                    var sshKey = PrivateKeyManager.ResolvePrivateKey(connectionResult.Connection);

                    // The SSH username starts from the connection and can be replaced by the key's
                    // override below.
                    string sshUserName = connectionResult.Connection.Ftp.FtpSshUserName;

                    if (sshKey != null)
                    {
                        // A non-empty override username on the key replaces the SSH username from
                        // the connection.
                        if (!string.IsNullOrEmpty(sshKey.PrivateKeyOverrideUsername))
                        {
                            sshUserName = sshKey.PrivateKeyOverrideUsername;
                        }
                        // Only one of key path or key data is set, the other is cleared.
                        if (sshKey.PrivateKeyType == PrivateKeyType.Data)
                        {
                            client.SshKeyPath = string.Empty;
                            client.SshKeyData = sshKey.PrivateKeyData;
                        }
                        else
                        {
                            client.SshKeyPath = sshKey.PrivateKeyFileName;
                            client.SshKeyData = string.Empty;
                        }

                        // The passphrase and its prompt flag are read from the connection's Ftp
                        // settings. When prompting is on, SshKeyPassword stays unset.
                        if (!connectionResult.Connection.Ftp.PrivateKeyPromptForPassPhrase)
                        {
                            client.SshKeyPassword = connectionResult.Connection.Ftp.PrivateKeyPassPhrase.ToSecretString();
                        }
                    }

                    // The SSH host is used as a SOCKS5-over-SSH proxy in front of the FTP server.
                    client.ProxyHost = connectionResult.Connection.Ftp.FtpSshHost;
                    client.ProxyUser = sshUserName;
                    // The tunnel password always comes from FtpSshPassword, whether or not a key
                    // was found.
                    client.ProxyPassword = connectionResult.Connection.Ftp.FtpSshPassword.ToSecretString();
                    client.ProxyPort = connectionResult.Connection.Ftp.FtpSshPort;

                    // Because this branch is tested first, a connection with both FTP over SSH and
                    // UseProxy set gets only the SSH tunnel.
                    client.ProxyType = Daldevel.Protocols.ProxyType.PROXY_TYPE_SSH;
                }

                // Proxy - FTP
                else if (connectionResult.Connection.Ftp.UseProxy)
                {
                    client.ProxyHost = connectionResult.Connection.Ftp.ProxyUrl;
                    client.ProxyUser = connectionResult.Connection.Ftp.ProxyUserName;
                    client.ProxyPassword = connectionResult.Connection.Ftp.ProxyPassword.ToSecretString();
                    client.ProxyPort = connectionResult.Connection.Ftp.ProxyPort;
                    switch (connectionResult.Connection.Ftp.ProxyType)
                    {
                        // Custom and any unlisted proxy type both map to SOCKS5.
                        case FtpProxyType.Custom:
                            client.ProxyType = ProxyType.PROXY_TYPE_SOCKS5;
                            break;
                        case FtpProxyType.HTTP:
                            client.ProxyType = ProxyType.PROXY_TYPE_HTTP;
                            break;
                        case FtpProxyType.Socks4:
                            client.ProxyType = ProxyType.PROXY_TYPE_SOCKS4;
                            break;
                        default:
                            client.ProxyType = ProxyType.PROXY_TYPE_SOCKS5;
                            break;
                    }
                }

                // CommandReplyLogEnabled is applied to the client above and is also passed to the
                // controller along with the file-logging settings.
                return new EmbeddedFtpNativeViewController(connectionResult, client, connectionResult.Connection.Ftp.LocalPath, connectionResult.Connection.Ftp.CommandReplyLogEnabled, connectionResult.Connection.Ftp.LogToFile, connectionResult.Connection.Ftp.LogPath);
            }
            catch (Exception ex)
            {
                // All exceptions are caught, so callers must handle a null view rather than an
                // exception.
                LogManager.LogError(ex);
                return null;
            }
        }
    }
}
