/*
 * Describes the SSH tunnel connection type. It registers a resource-based display name, its type
 * and two icons, and turns on embedding, pre-connect, close logging and private keys. Host, port,
 * user name and password accessors all go through connection.Terminal, and GetParameter returns
 * the same host:port text. PreparePrivateKey resolves a linked, private-vault or default personal
 * key into Terminal's key fields. GetPrivateKey converts Terminal or TerminalMac depending on the
 * VPN's UseUnifiedVPN flag, while SetPrivateKey and the other writers touch Terminal only.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager.AddOn;
using Core;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class NativeSshTunnelConnectionTypeDescriptor : ConnectionTypeDescriptor
	{
		public const int SSHDefaultPort = 22;

		/// <summary>
		/// Unlike the port forwarding descriptor, this constructor does not set IsGeneral.
		/// </summary>
		public NativeSshTunnelConnectionTypeDescriptor() :
			base(BusinessResources.ConnectionType_SSHTunnel, ConnectionType.SSHTunnel, ImageResources.SessionSshTunnelSmall, ImageResources.SessionSshTunnelLarge)
		{
			this.SupportEmbedded = true;
			this.SupportPreConnect = true;
			this.SupportLogCloseExternal = ConnectionLogCloseMode.Logging;
			this.SupportPrivateKey = true;
		}

		public override string[] Keywords
		{
			get
			{
				return new string[] {
					"ssh",
					"linux",
					"tunnel"
				};
			}
		}

		/// <summary>
		/// The getters have no null guard: a null connection or Terminal throws, whereas the
		/// setters return early.
		/// </summary>
		public override string GetHost(Connection connection)
		{
			return connection.Terminal.Host;
		}

		public override string GetHostPassword(Connection connection, CredentialResolveMode resolving = CredentialResolveMode.Default)
		{
			return connection.Terminal.Password;
		}

		public override int GetHostPort(Connection connection)
		{
			return connection.Terminal.HostPort;
		}

		public override string GetHostUserName(Connection connection)
		{
			return connection.Terminal.Username;
		}

		public override string GetHostWithPort(Connection connection)
		{
			var port = this.GetHostPort(connection);
			// The port suffix appears only for positive ports, so host "gw" with port 22 yields
			// "gw:22", and with port 0 it yields "gw".
			var strPort = (port > 0 ? ":" + port : string.Empty);

			return this.GetHost(connection) + strPort;
		}
		public override string GetParameter(Connection connection)
		{
			return this.GetHostWithPort(connection);
		}

		public override DataPrivateKey GetPrivateKey(Connection connection)
		{
			if (connection == null)
			{
				return null;
			}

			// Only SSHTunnel connections return a key; other types get null whatever they hold.
			if (connection.ConnectionType != ConnectionType.SSHTunnel)
			{
				return null;
			}

			TerminalConnection connectionData;

			// Terminal is read when unified VPN is on, TerminalMac otherwise (as the SSH VPN descriptors read it).
			if (connection.VPN.UseUnifiedVPN)
			{
				connectionData = connection.Terminal;
			}
			else
			{
				connectionData = connection.TerminalMac;
			}

			// Whichever settings object was picked is converted the same way, so the VPN flag
			// alone decides which stored key is returned.
			return connectionData.ToPrivateKey();
		}

		public override void PreparePrivateKey(Connection connection)
		{
			if (connection == null)
			{
				return;
			}

			Connection privateKeyConnection = null;

			// For Link the key connection is found by PrivateKeyConnectionID in the data source,
			// and for PrivateVault in the private connection service; other types skip both
			// lookups.
			if (connection.Terminal.PrivateKeyType == PrivateKeyType.Link)
			{
				privateKeyConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.PrivateKeyConnectionID);
			}

			if (connection.Terminal.PrivateKeyType == PrivateKeyType.PrivateVault)
			{
				privateKeyConnection = Kernel.PrivateConnectionService.FindConnection(connection.PrivateKeyConnectionID);
			}

			// Null here means that either no lookup ran or nothing matched. An unmatched Link or
			// PrivateVault then falls through without changing Terminal, since only MyDefault has
			// its own branch.
			if (privateKeyConnection != null)
			{
				privateKeyConnection = privateKeyConnection.Copy();
				// Search-mode overrides are applied to the Copy() result before its Credentials
				// are read, not to the object the lookup returned.
				Kernel.ConnectionOverrideService.ApplyOverride(privateKeyConnection, OverrideMode.SearchMode, true);

				// Copying PrivateKeyType as well replaces the Link or PrivateVault marker with the
				// resolved key's own type.
				connection.Terminal.PrivateKeyType = privateKeyConnection.Credentials.PrivateKeyType;
				connection.Terminal.PrivateKeyData = privateKeyConnection.Credentials.PrivateKeyData;
				connection.Terminal.PrivateKeyFileName = privateKeyConnection.Credentials.PrivateKeyFileName;
				connection.Terminal.PrivateKeyPassPhrase = privateKeyConnection.Credentials.PrivateKeyPassPhrase;
				connection.Terminal.PrivateKeyPromptForPassPhrase = privateKeyConnection.Credentials.PrivateKeyPromptForPassPhrase;

				// Each override credential is applied to the connection only when non-empty, so
				// blanks keep the existing user name or password.
				if (!string.IsNullOrEmpty(privateKeyConnection.Credentials.PrivateKeyOverrideUsername))
				{
					connection.HostUserName = privateKeyConnection.Credentials.PrivateKeyOverrideUsername;
				}

				if (!string.IsNullOrEmpty(privateKeyConnection.Credentials.PrivateKeyOverridePassword))
				{
					connection.HostPassword = privateKeyConnection.Credentials.PrivateKeyOverridePassword;
				}
			}
			else if (connection.Terminal.PrivateKeyType == PrivateKeyType.MyDefault)
			{
				// CreateMyPersonalPrivateKey(false) supplies the key directly, without Copy() or
				// overrides, and the same five key fields and two override checks follow.
				privateKeyConnection = Kernel.TemplateService.CreateMyPersonalPrivateKey(false);
				connection.Terminal.PrivateKeyType = privateKeyConnection.Credentials.PrivateKeyType;
				connection.Terminal.PrivateKeyData = privateKeyConnection.Credentials.PrivateKeyData;
				connection.Terminal.PrivateKeyFileName = privateKeyConnection.Credentials.PrivateKeyFileName;
				connection.Terminal.PrivateKeyPassPhrase = privateKeyConnection.Credentials.PrivateKeyPassPhrase;
				connection.Terminal.PrivateKeyPromptForPassPhrase = privateKeyConnection.Credentials.PrivateKeyPromptForPassPhrase;

				if (!string.IsNullOrEmpty(privateKeyConnection.Credentials.PrivateKeyOverrideUsername))
				{
					connection.HostUserName = privateKeyConnection.Credentials.PrivateKeyOverrideUsername;
				}

				if (!string.IsNullOrEmpty(privateKeyConnection.Credentials.PrivateKeyOverridePassword))
				{
					connection.HostPassword = privateKeyConnection.Credentials.PrivateKeyOverridePassword;
				}
			}
		}

		public override void SetHost(Connection connection, string host)
		{
			if (connection == null)
			{
				return;
			}

			connection.Terminal.Host = host;
		}

		/// <summary>
		/// False means the connection was null and nothing was stored.
		/// </summary>
		public override bool SetHostPassword(Connection connection, string password)
		{
			if (connection == null)
			{
				return false;
			}

			connection.Terminal.Password = password;

			return true;
		}

		public override void SetHostPort(Connection connection, int port)
		{
			if (connection == null)
			{
				return;
			}

			// A negative port is ignored; zero is accepted and makes GetHostWithPort omit the
			// port.
			if (port < 0)
			{
				return;
			}

			connection.Terminal.HostPort = port;
		}

		public override void SetHostUserName(Connection connection, string username)
		{
			if (connection == null)
			{
				return;
			}

			connection.Terminal.Username = username;
		}

		public override void SetPrivateKey(Connection connection, DataPrivateKey dataPrivateKey)
		{
			if (connection == null)
			{
				return;
			}

			// Keys are written only to SSHTunnel connections and only into Terminal.
			if (connection.ConnectionType != ConnectionType.SSHTunnel)
			{
				return;
			}

			connection.Terminal.SetPrivateKey(dataPrivateKey);
		}

		protected override BaseConnector CreateConnector(IConnectorFactory connectorFactory, Connection connection, OpenConnectionMode openConnectionMode)
		{
			// The factory chooses the connector from this descriptor alone.
			return connectorFactory.ConnectorForConnectionTypeDescriptor(this, true);
		}
	}
}
