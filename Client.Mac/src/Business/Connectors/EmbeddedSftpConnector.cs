/*
 * Builds an SftpClient from an entry's FTP settings and wraps it in an embedded native FTP view.
 * CreateFrame copies the logging level, hidden-file option, host, credentials, private key, proxy
 * and server type onto the client in turn. It then passes the client, the local path and the log
 * settings to EmbeddedFtpNativeViewController. Any exception during this setup is logged and
 * yields a null view instead of propagating to the caller.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager;
using Daldevel.Protocols;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(NativeSftpConnectionTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(NativeSftpConnectionTypeDescriptor), false)]
    public class EmbeddedSftpConnector : EmbeddedConnector
    {
        public EmbeddedSftpConnector()
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult connectionResult)
        {
            try
            {

                var client = new SftpClient();
                client.TransferBufferSize = 20000;
                client.VerboseLevel = (short)connectionResult.Connection.Ftp.VerboseLevel;
                client.IsShowingHiddenFiles = connectionResult.Connection.Ftp.ShowHiddenFiles;

                // A null or empty server command leaves the client's ServerCommand property
                // unassigned.
                if (!string.IsNullOrEmpty(connectionResult.Connection.Ftp.ServerCommand))
                {
                    client.ServerCommand = connectionResult.Connection.Ftp.ServerCommand;
                }

                client.Host = connectionResult.Connection.Ftp.Host;
                client.Port = connectionResult.Connection.Ftp.Port;
                client.User = connectionResult.Connection.Ftp.UserName;
                
                // When the entry asks for the password on each connection, no stored password is
                // copied to the client.
                if (!connectionResult.Connection.Ftp.AlwaysAskForPassword)
                {
                    client.Password = connectionResult.Connection.Ftp.Password.ToSecretString();
                }

                // A null key leaves every SSH key property on the client unassigned.
                var key = PrivateKeyManager.ResolvePrivateKey(connectionResult.Connection);
                if (key != null)
                {
                    // Key material comes from a single source: inline data clears the path, and a
                    // file name clears the data, so the client is never given both.
                    if (key.PrivateKeyType == PrivateKeyType.Data)
                    {
                        client.SshKeyPath = string.Empty;
                        client.SshKeyData = key.PrivateKeyData;
                    }
                    else
                    {
                        client.SshKeyPath = key.PrivateKeyFileName;
                        client.SshKeyData = string.Empty;
                    }

                    // The passphrase is copied only when the key is not set to prompt for it.
                    if (!key.PrivateKeyPromptForPassPhrase)
                    {
                        client.SshKeyPassword = key.PrivateKeyPassPhrase.ToSecretString();    
                    }
                }

                //if using proxy
                if (connectionResult.Connection.Ftp.UseProxy)
                {
                    client.ProxyHost = connectionResult.Connection.Ftp.ProxyUrl;
                    client.ProxyUser = connectionResult.Connection.Ftp.ProxyUserName;
                    client.ProxyPassword = connectionResult.Connection.Ftp.ProxyPassword.ToSecretString();
                    client.ProxyPort = connectionResult.Connection.Ftp.ProxyPort;
                    // Custom proxies and any unlisted type both map to SOCKS5; only HTTP and
                    // Socks4 get a protocol of their own.
                    switch (connectionResult.Connection.Ftp.ProxyType)
                    {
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

                // Server types not listed here, and WellConnectum (no server type of its own here),
                // are detected.
                switch (connectionResult.Connection.Ftp.ServerType)
                {
                    default:
                        client.ServerType = Daldevel.Protocols.ServerType.AUTO;
                        break;
                    case ProtocolsServerType.Linux:
                        client.ServerType = Daldevel.Protocols.ServerType.UNIX;
                        break;
                    case ProtocolsServerType.Microsoft:
                        client.ServerType = Daldevel.Protocols.ServerType.WINDOWS;
                        break;
                    case ProtocolsServerType.WellConnectum:
                        client.ServerType = Daldevel.Protocols.ServerType.AUTO;
                        break;
                }

                // Besides the configured client, the view receives the local path, the command
                // reply log flag, the file logging flag and the log path.
                return new EmbeddedFtpNativeViewController(connectionResult, client, connectionResult.Connection.Ftp.LocalPath, connectionResult.Connection.Ftp.CommandReplyLogEnabled, connectionResult.Connection.Ftp.LogToFile, connectionResult.Connection.Ftp.LogPath);
            }
            catch (Exception ex)
            {
                // Because null is returned after logging, the caller receives no view for this
                // entry rather than an exception.
                LogManager.LogError(ex);
                return null;
            }
        }
    }
}
