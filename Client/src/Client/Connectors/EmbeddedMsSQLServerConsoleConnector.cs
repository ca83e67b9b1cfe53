/*
 * Supplies the embedded view for SQL Server console connections, passing the engine, the
 * connection result and the result's connection to the console view controller.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Connectors;

[ConnectorForConnectionTypeDescriptor(typeof(MsSQLServerConsoleConnectionTypeDescriptor), true)]
public class EmbeddedMsSQLServerConsoleConnector : EmbeddedConnector
{
	public EmbeddedMsSQLServerConsoleConnector(ConnectionEngine engine)
		: base(engine) { }

	protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult connectionResult)
	{
		try
		{
			// Without a result or a connection there is nothing to show, so null is returned.
			if (connectionResult?.Connection == null)
				return null;

			return new Views.Embedded.EmbeddedMsSQLServerConsoleViewController(Engine, connectionResult, connectionResult.Connection);
		}
		catch (Exception ex)
		{
			// A construction failure is logged and turned into null.
			LogManager.LogError(ex);
			return null;
		}
	}
}
