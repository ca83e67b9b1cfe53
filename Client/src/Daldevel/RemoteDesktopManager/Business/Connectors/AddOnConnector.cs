/*
 * Opens a connection whose work is done by a session add-on. The injected ISessionAddOn launches
 * it from the connection's add-on properties, and the add-on's result ID and process are wrapped
 * into an AddOn-typed ConnectionResult that carries the connection's subtype and the current
 * session recording parameters.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(AddOnConnectionTypeDescriptor), false)]
    public class AddOnConnector : BaseConnector
    {
        private readonly ISessionAddOn sessionAddOn;

        public AddOnConnector(ISessionAddOn sessionAddOn)
        {
            this.sessionAddOn = sessionAddOn;
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            ExternalConnectionAddOnResult connectionAddOnResult = this.sessionAddOn.ConnectExternal(connection.AddOn.Properties, connection);

            // A null result from the add-on means nothing was opened, so null goes back to the
            // caller instead of an empty result.
            if (connectionAddOnResult == null)
                return null;

            return new ConnectionResult(connectionAddOnResult.ResultID,
                                        ConnectionType.AddOn,
                                        connection.ConnectionSubType,
                                        connection,
                                        openConnectionMode,
                                        connectionAddOnResult.Process,
                                        BusinessSessionRecordingParameters.Get());
        }
    }
}
