/*
 * Describes the SSH port forwarding connection type. The constructor registers its display name,
 * type and two icons, and turns on embedding, pre-connect, close logging, private keys and the
 * general flag. Every host, port, user name and password accessor reads or writes
 * connection.Terminal, and GetParameter reuses the host:port string. PreparePrivateKey copies a
 * linked, private-vault or default personal key into Terminal's key fields, so a later
 * GetPrivateKey, which converts Terminal, returns that key rather than the link.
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
	public class NativePortForwardConnectionTypeDescriptor : ConnectionTypeDescriptor
	{
		public const int SSHDefaultPort = 22;

		public NativePortForwardConnectionTypeDescriptor() :
			base("SSH Port Forwarding", ConnectionType.PortForward, ImageResources.SessionPortForwardSmall, ImageResources.SessionPortForwardLarge)
		{
			this.SupportEmbedded = true;
			this.SupportPreConnect = true;
			this.SupportLogCloseExternal = ConnectionLogCloseMode.Logging;
			this.SupportPrivateKey = true;
			this.IsGeneral = true;
		}

		public override string[] Keywords
		{
			get
			{
				return new string[] {
					"ssh",
					"linux",
					"port forward"
				};
			}
		}

		/// <summary>
		/// The getters have no null guard, unlike the setters below, so connection and its Terminal
		/// must be non-null here.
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
			// Ports of zero or below are left out: host "srv" with port 2222 gives "srv:2222", and
			// with port 0 it gives just "srv".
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

			// Only PortForward connections yield a key; any other type gets null even if its
			// Terminal holds key data.
			if (connection.ConnectionType != ConnectionType.PortForward)
			{
				return null;
			}

			return connection.Terminal.ToPrivateKey();
		}

		public override void PreparePrivateKey(Connection connection)
		{
			if (connection == null)
			{
				return;
			}

			Connection privateKeyConnection = null;

			// Link and PrivateVault search different stores with the same PrivateKeyConnectionID;
			// any other key type leaves privateKeyConnection null.
			if (connection.Terminal.PrivateKeyType == PrivateKeyType.Link)
			{
				privateKeyConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.PrivateKeyConnectionID);
			}

			if (connection.Terminal.PrivateKeyType == PrivateKeyType.PrivateVault)
			{
				privateKeyConnection = Kernel.PrivateConnectionService.FindConnection(connection.PrivateKeyConnectionID);
			}

			// A failed lookup also leaves null here, and only MyDefault is handled below, so an
			// unresolved Link or PrivateVault leaves Terminal unchanged.
			if (privateKeyConnection != null)
			{
				privateKeyConnection = privateKeyConnection.Copy();
				// Search-mode overrides are applied to the Copy() result, not to the instance the
				// store returned, before its credentials are read.
				Kernel.ConnectionOverrideService.ApplyOverride(privateKeyConnection, OverrideMode.SearchMode, true);
				
				// PrivateKeyType is overwritten with the target's own type, so afterwards Terminal
				// describes the key itself instead of pointing at another connection.
				connection.Terminal.PrivateKeyType = privateKeyConnection.Credentials.PrivateKeyType;
				connection.Terminal.PrivateKeyData = privateKeyConnection.Credentials.PrivateKeyData;
				connection.Terminal.PrivateKeyFileName = privateKeyConnection.Credentials.PrivateKeyFileName;
				connection.Terminal.PrivateKeyPassPhrase = privateKeyConnection.Credentials.PrivateKeyPassPhrase;
				connection.Terminal.PrivateKeyPromptForPassPhrase = privateKeyConnection.Credentials.PrivateKeyPromptForPassPhrase;

                // The override user name and password replace the connection's host credentials
                // only when non-empty; empty overrides keep the current values.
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
				// The default personal key comes from the template service with no copy or
				// override step, and it fills the same fields as the branch above.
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
		/// Returns false only for a null connection; otherwise the password is stored on Terminal
		/// and true is returned.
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

			// Negative ports are dropped and the old value is kept; zero is stored, and
			// GetHostWithPort then prints no port.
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

			// Same type gate as GetPrivateKey: keys are written only to PortForward connections,
			// and other types are left untouched.
			if (connection.ConnectionType != ConnectionType.PortForward)
			{
				return;
			}

			connection.Terminal.SetPrivateKey(dataPrivateKey);
		}

		protected override BaseConnector CreateConnector(IConnectorFactory connectorFactory, Connection connection, OpenConnectionMode openConnectionMode)
		{
			// The connector is chosen from this descriptor alone, the same way for every
			// connection and open mode.
			return connectorFactory.ConnectorForConnectionTypeDescriptor(this, true);
		}
	}
}
