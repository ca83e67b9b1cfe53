/*
 * Registers a connector for the TN5250 descriptor. Unlike its neighbours it has no engine
 * constructor, and its Connect does no connection work and returns null.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors;

[ConnectorForConnectionTypeDescriptor(typeof(TN5250ConnectionTypeDescriptor), false)]
public class EmbeddedTN5250Connector : BaseConnector
{

	public override ConnectionResult Connect(Connection connection, OpenConnectionParameter parameter)
	{
		return null;
	}

}
