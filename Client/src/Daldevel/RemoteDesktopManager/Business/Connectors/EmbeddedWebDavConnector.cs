/*
 * Turns an entry's WebDav settings into a configured WebDavClient and wraps it in an
 * EmbeddedWebDavView. CreateFrame copies logging options, host, port and credentials, then adds at
 * most one route: an SSH tunnel with an optional private key, or else an HTTP or SOCKS proxy. No
 * connect call is made here; the view receives the configured client. Unlike the other embedded
 * connectors shown, both the constructor and CreateFrame take the ConnectionEngine.
 */
using System;
using Client;
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// Registered for both modes: builds a WebDAV client from the entry's settings and hands it to the WebDAV file view.
    /// </summary>
    [ConnectorForConnectionTypeDescriptor(typeof(WebDavConnectionTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(WebDavConnectionTypeDescriptor), false)]
    public class EmbeddedWebDavConnector : EmbeddedConnector
    {
        public EmbeddedWebDavConnector(ConnectionEngine engine)
            : base(engine)
        {
        }

        /// <summary>
        /// Any exception is logged and returns null, so no frame opens.
        /// </summary>
        protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult connectionResult)
        {
            try
            {
                var settings = connectionResult.Connection.WebDav;
                WebDavClient webDavClient = new WebDavClient();
                // The transfer buffer size is fixed here and is not read from the entry's
                // settings.
                webDavClient.TransferBufferSize = 20000U;
                webDavClient.VerboseLevel = (short)settings.VerboseLevel;
                webDavClient.IsCommandReplyLogEnabled = settings.CommandReplyLogEnabled;
                webDavClient.Host = settings.Host;
                // A zero port falls back on the scheme. For example, Port 0 with UseSsl true gives
                // 443 and with UseSsl false gives 80, while any non-zero value such as 8443 is
                // used as is.
                webDavClient.Port = settings.Port != 0 ? settings.Port : (settings.UseSsl ? 443 : 80);
                webDavClient.UseSsl = settings.UseSsl;
                webDavClient.User = settings.UserName;
                // With AlwaysAskForPassword set, Password is not assigned and the client keeps its
                // default value.
                if (!settings.AlwaysAskForPassword)
                {
                    webDavClient.Password = SecretStringUtils.FromString(settings.Password);
                }

                // SSH tunnelling takes precedence over the HTTP/SOCKS proxy settings.
                if (settings.UseWebDavOverSsh)
                {
                    // ResolvePrivateKey may return null. In that case no key path, key data or
                    // passphrase is set, and the tunnel relies on the SSH user name and
                    // SshPassword alone.
                    DataPrivateKey dataPrivateKey = PrivateKeyManager.ResolvePrivateKey(connectionResult.Connection);
                    string sshUserName = settings.SshUserName;
                    if (dataPrivateKey != null)
                    {
                        // A non-empty override user name on the key replaces settings.SshUserName
                        // as the proxy user.
                        if (!string.IsNullOrEmpty(dataPrivateKey.PrivateKeyOverrideUsername))
                        {
                            sshUserName = dataPrivateKey.PrivateKeyOverrideUsername;
                        }

                        // Exactly one of key path and key data is set; the other is cleared.
                        if (dataPrivateKey.PrivateKeyType == PrivateKeyType.Data)
                        {
                            webDavClient.SshKeyPath = string.Empty;
                            webDavClient.SshKeyData = dataPrivateKey.PrivateKeyData;
                        }
                        else
                        {
                            webDavClient.SshKeyPath = dataPrivateKey.PrivateKeyFileName;
                            webDavClient.SshKeyData = string.Empty;
                        }

                        // The passphrase is copied only when the entry does not prompt for it;
                        // otherwise SshKeyPassword keeps its default.
                        if (!settings.PrivateKeyPromptForPassPhrase)
                        {
                            webDavClient.SshKeyPassword = SecretStringUtils.FromString(settings.PrivateKeyPassPhrase);
                        }
                    }

                    // SSH host, port and credentials go into the client's proxy fields, and
                    // ProxyType.SSH tells them apart from the proxy branch below. SshPassword is
                    // copied even when a key is also set.
                    webDavClient.ProxyHost = settings.SshHost;
                    webDavClient.ProxyUser = sshUserName;
                    webDavClient.ProxyPassword = SecretStringUtils.FromString(settings.SshPassword);
                    webDavClient.ProxyPort = settings.SshPort;
                    webDavClient.ProxyType = ProxyType.SSH;
                }
                else if (settings.UseProxy)
                {
                    webDavClient.ProxyHost = settings.ProxyHost;
                    webDavClient.ProxyUser = settings.ProxyUserName;
                    webDavClient.ProxyPassword = SecretStringUtils.FromString(settings.ProxyPassword);
                    webDavClient.ProxyPort = settings.ProxyPort;
                    // ProxyTunnelType maps onto the client's ProxyType: HttpTunnel becomes
                    // SSHTunnelHttpConnect, Http becomes Http, Socks4 becomes Socks4, and every
                    // other value becomes Socks5.
                    switch (settings.ProxyType)
                    {
                        case ProxyTunnelType.HttpTunnel:
                            webDavClient.ProxyType = ProxyType.SSHTunnelHttpConnect;
                            break;
                        case ProxyTunnelType.Http:
                            webDavClient.ProxyType = ProxyType.Http;
                            break;
                        case ProxyTunnelType.Socks4:
                            webDavClient.ProxyType = ProxyType.Socks4;
                            break;
                        default:
                            webDavClient.ProxyType = ProxyType.Socks5;
                            break;
                    }
                }

                // When neither UseWebDavOverSsh nor UseProxy is set, no proxy field is touched and
                // the client keeps its defaults.
                return new EmbeddedWebDavView(connectionResult, webDavClient);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                return null;
            }
        }
    }
}
