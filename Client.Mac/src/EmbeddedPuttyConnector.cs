/*
 * Picks a terminal connector for a PuTTY-type connection and hands the connection to it. Saved or
 * embedded sessions and protocols other than Default, SSH or Telnet skip delegation and get a
 * TerminalConsole result directly.
 */
namespace Daldevel.RemoteDesktopManager
{
	using Business;
	using Business.Connectors;
	using Business.Connectors.Results;
	using Managers;
	using Shared.Types;
	using Utils;
	using Utils.Types;
	using Client;

/// <summary>
/// The same descriptor is registered twice, once with each value of the boolean flag.
/// </summary>
[ConnectorForConnectionTypeDescriptor(typeof(PuttyConnectionTypeDescriptor), 0, false)]
[ConnectorForConnectionTypeDescriptor(typeof(PuttyConnectionTypeDescriptor), 0, true)]
public class EmbeddedPuttyConnector : BaseConnector
{
	public EmbeddedPuttyConnector()
	{
	}

	public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
	{
		if (connection.Putty.UseSession || connection.Putty.UseEmbeddedSession)
			return new ConnectionResult(ConnectionType.TerminalConsole, connection, openConnectionMode, null);
		BaseConnector connector;

		switch (connection.Putty.ProtocolType)
		{
			case PuttyProtocolType.Default:
			case PuttyProtocolType.Ssh:
			{
				// A null or empty forward list gives a plain SSH terminal, exactly one forward
				// gives a tunnel, and two or more give the port-forward connector.
				if (connection.Putty.PortFowardingArray == null || 0 == connection.Putty.PortFowardingArray.Length)
					connector = new EmbeddedSshTerminalConnector();
				else if (1 == connection.Putty.PortFowardingArray.Length)
					connector = new EmbeddedSshTerminalTunnelConnector();
				else
					connector = new EmbeddedPortForwardConnector();
				break;
			}
			case PuttyProtocolType.Telnet:
				connector = new EmbeddedTelnetTerminalConnector();
				break;
			default:
				return new ConnectionResult(ConnectionType.TerminalConsole, connection, openConnectionMode, null);
		}

		// Terminal settings are built from the PuTTY settings before delegating, so the chosen
		// connector finds them on the connection.
		connection.Terminal = DaldevelTerminalManager.FromPuttyConnection(connection.Putty);

		// The chosen connector always receives Edit here, whatever mode the caller passed.
		return connector.Connect(connection, OpenConnectionMode.Edit);
	}
}
}
