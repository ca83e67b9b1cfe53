/*
 * Builds the embedded WebDAV view by configuring a WebDavClient from the entry's WebDav settings
 * and handing it to the shared native file-transfer view controller. Host, port, TLS, logging and
 * credentials are copied first. Then either an SSH tunnel or a regular proxy is configured; SSH
 * takes precedence when both are enabled. Any exception during setup is logged and yields a null
 * view.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.OptionProfiles;
using Daldevel.RemoteDesktopManager.Managers.VaultProviders;
using Daldevel.RemoteDesktopManager.Managers.Providers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Core;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business.CredentialEntryParam;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using FreeRDP;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
	[ConnectorForConnectionTypeDescriptor(typeof(WebDavConnectionTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof(WebDavConnectionTypeDescriptor), true)]
	public class EmbeddedWebDavConnector : EmbeddedConnector
	{
		protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult connectionResult)
		{
			IEmbeddedView result;
			try
			{
				WebDavClient webDavClient = new WebDavClient();
				// A fixed transfer buffer of 20000 is used for every connection.
				webDavClient.TransferBufferSize = 20000U;
				webDavClient.VerboseLevel = (short)connectionResult.Connection.WebDav.VerboseLevel;
				webDavClient.IsCommandReplyLogEnabled = connectionResult.Connection.WebDav.CommandReplyLogEnabled;
				webDavClient.Host = connectionResult.Connection.WebDav.Host;
				// A port of 0 means the default: 443 when UseSsl is set, otherwise 80. A nonzero
				// port, for example 8080, is used as is.
				webDavClient.Port = ((connectionResult.Connection.WebDav.Port != 0) ? connectionResult.Connection.WebDav.Port : (connectionResult.Connection.WebDav.UseSsl ? 443 : 80));
				webDavClient.UseSsl = connectionResult.Connection.WebDav.UseSsl;
				webDavClient.User = connectionResult.Connection.WebDav.UserName;
				// When the entry always asks for a password, none is set here.
				if (!connectionResult.Connection.WebDav.AlwaysAskForPassword)
				{
					SecretString password = connectionResult.Connection.WebDav.Password.ToSecretString();
					webDavClient.Password = password;
				}
				if (connectionResult.Connection.WebDav.UseWebDavOverSsh)
				{
					// The SSH user name can be overridden by the resolved private key. If no key
					// resolves, the entry's SshUserName and SshPassword are used without any key.
					DataPrivateKey dataPrivateKey = PrivateKeyManager.ResolvePrivateKey(connectionResult.Connection);
					string text = connectionResult.Connection.WebDav.SshUserName;
					if (dataPrivateKey != null)
					{
						if (!string.IsNullOrEmpty(dataPrivateKey.PrivateKeyOverrideUsername))
						{
							text = dataPrivateKey.PrivateKeyOverrideUsername;
						}
						// Exactly one of key data or key path is filled and the other is cleared,
						// depending on whether the key is stored as data or as a file.
						if (dataPrivateKey.PrivateKeyType == Daldevel.RemoteDesktopManager.PrivateKeyType.Data)
						{
							webDavClient.SshKeyPath = string.Empty;
							webDavClient.SshKeyData = dataPrivateKey.PrivateKeyData;
						}
						else
						{
							webDavClient.SshKeyPath = dataPrivateKey.PrivateKeyFileName;
							webDavClient.SshKeyData = string.Empty;
						}
						// The passphrase is only supplied when the entry is not set to prompt for
						// it.
						if (!connectionResult.Connection.WebDav.PrivateKeyPromptForPassPhrase)
						{
							SecretString sshKeyPassword = connectionResult.Connection.WebDav.PrivateKeyPassPhrase.ToSecretString();
							webDavClient.SshKeyPassword = sshKeyPassword;
						}
					}
					// In SSH mode the SSH host is configured as the proxy with proxy type SSH, so
					// WebDAV traffic goes through that host.
					webDavClient.ProxyHost = connectionResult.Connection.WebDav.SshHost;
					webDavClient.ProxyUser = text;
					SecretString proxyPassword = connectionResult.Connection.WebDav.SshPassword.ToSecretString();
					webDavClient.ProxyPassword = proxyPassword;
					webDavClient.ProxyPort = connectionResult.Connection.WebDav.SshPort;
					webDavClient.ProxyType = ProxyType.SSH;
				}
				else if (connectionResult.Connection.WebDav.UseProxy)
				{
					webDavClient.ProxyHost = connectionResult.Connection.WebDav.ProxyHost;
					webDavClient.ProxyUser = connectionResult.Connection.WebDav.ProxyUserName;
					SecretString proxyPassword = connectionResult.Connection.WebDav.ProxyPassword.ToSecretString();
					webDavClient.ProxyPassword = proxyPassword;
					webDavClient.ProxyPort = connectionResult.Connection.WebDav.ProxyPort;
					// HttpTunnel maps to SSHTunnelHttpConnect, Http to Http, and Socks4 to Socks4.
					// Any other value, including Socks5, falls back to Socks5.
					switch (connectionResult.Connection.WebDav.ProxyType)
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
				// The native FTP view controller is reused for WebDAV. It also receives the local
				// path and the logging settings.
				result = new EmbeddedFtpNativeViewController(connectionResult, webDavClient, connectionResult.Connection.WebDav.LocalPath, connectionResult.Connection.WebDav.CommandReplyLogEnabled, connectionResult.Connection.WebDav.LogToFile, connectionResult.Connection.WebDav.LogPath);
			}
			catch (Exception ex)
			{
				// Configuration or construction errors are logged, and null is returned instead of
				// a view.
				LogManager.LogError(ex);
				result = null;
			}
			return result;
		}
	}
}
