/*
 * Supplies the embedded view for script dashboard connections; the view controller receives only
 * the engine and the connection result.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Connectors;

/// <summary>
/// The connector is attached to the dashboard descriptor once with each flag value, false and true.
/// </summary>
[ConnectorForConnectionTypeDescriptor(typeof(ScriptDashboardConnectionTypeDescriptor), false)]
[ConnectorForConnectionTypeDescriptor(typeof(ScriptDashboardConnectionTypeDescriptor), true)]
public class ScriptDashboardConnector : EmbeddedConnector
{
	public ScriptDashboardConnector(ConnectionEngine engine)
		: base(engine) { }

	protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult connectionResult)
	{
		try
		{
			// The connection is still required here even though it is not passed on, and a missing
			// one yields null.
			if (connectionResult?.Connection == null)
				return null;

			return new Daldevel.RemoteDesktopManager.EmbeddedScriptDashboardViewController(Engine, connectionResult);
		}
		catch (Exception ex)
		{
			// Failures are logged and reported as null.
			LogManager.LogError(ex);
			return null;
		}
	}
}
