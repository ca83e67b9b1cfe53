/*
 * Opens an add-on session by passing the connection and its add-on properties to the injected
 * session add-on. The add-on's result id and process are wrapped in a connection result of type
 * AddOn with the current recording parameters.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Client;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Business.Connectors;

[ConnectorForConnectionTypeDescriptor(typeof(AddOnConnectionTypeDescriptor), false)]
public class AddOnConnector : BaseConnector
{
    private readonly global::RemoteDesktopManager.AddOn.ISessionAddOn sessionAddOn;

    public AddOnConnector(global::RemoteDesktopManager.AddOn.ISessionAddOn sessionAddOn)
    {
        this.sessionAddOn = sessionAddOn;
    }

    public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
    {
        var result = sessionAddOn.ConnectExternal(connection.AddOn.Properties, connection);
        // A null result from the add-on is passed on as null rather than as an empty result.
        if (result == null) return null;
        return new ConnectionResult(result.ResultID, ConnectionType.AddOn, connection.ConnectionSubType, connection, openConnectionMode, result.Process, BusinessSessionRecordingParameters.Get());
    }
}
