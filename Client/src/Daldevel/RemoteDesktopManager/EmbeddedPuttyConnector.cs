/*
 * Routes a Putty-type connection to an embedded terminal connector and hands the connection to it.
 * The connector is chosen from the protocol and the number of port forwards. Session-based entries
 * and unknown protocols return early with a bare terminal result. Otherwise the connection's
 * Terminal settings are rebuilt from its Putty settings, then the chosen connector runs, always as
 * an embedded tab.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Client.ConnectorForConnectionTypeDescriptor(typeof(PuttyConnectionTypeDescriptor), 0, false)]
	[Client.ConnectorForConnectionTypeDescriptor(typeof(PuttyConnectionTypeDescriptor), 0, true)]
	public class EmbeddedPuttyConnector : BaseConnector
	{
		public EmbeddedPuttyConnector()
			: base()
		{
		}

		public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
		{
			// Both kinds of session skip connector selection and return a terminal result with a
			// null last argument, keeping the caller's open mode.
			if (connection.Putty.UseSession || connection.Putty.UseEmbeddedSession)
			{
				return new ConnectionResult(ConnectionType.Terminal, connection, openConnectionMode, null);
			}

			BaseConnector connector;

			switch (connection.Putty.ProtocolType)
			{
				case PuttyProtocolType.Default:
				case PuttyProtocolType.SSH:
					// The forward count picks the connector: none gives a plain SSH terminal,
					// exactly one gives a native SSH tunnel, and two or more give the port-forward
					// connector. The Default protocol is treated as SSH.
					if (connection.Putty.PortFowardingArray == null || connection.Putty.PortFowardingArray.Length == 0)
					{
						connector = new EmbeddedSshTerminalConnector(EngineCurrencyManager.CurrentUIEngine);
					}
					else if (connection.Putty.PortFowardingArray.Length == 1)
					{
						connector = new EmbeddedNativeSshTunnelConnector(EngineCurrencyManager.CurrentUIEngine);
					}
					else
					{
						connector = new EmbeddedPortForwardConnector(EngineCurrencyManager.CurrentUIEngine);
					}
					break;
				case PuttyProtocolType.Telnet:
					connector = new EmbeddedTelnetTerminalConnector(EngineCurrencyManager.CurrentUIEngine);
					break;
				// Protocols other than Default, SSH and Telnet get the same bare result as
				// sessions, and Terminal is not rebuilt.
				default:
					return new ConnectionResult(ConnectionType.Terminal, connection, openConnectionMode, null);
			}

			// Terminal is overwritten with settings derived from the current Putty settings before
			// delegating. The requested open mode is replaced by EmbeddedTab.
			connection.Terminal = Managers.DaldevelTerminalManager.FromPuttyConnection(connection.Putty);
			return connector.Connect(connection, OpenConnectionMode.EmbeddedTab);
		}
	}
}
