/*
 * Opens a connection through a session add-on as an external process and wraps what the add-on
 * reports in a ConnectionResult of type AddOn.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.AddOn;
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(AddOnConnectionTypeDescriptor), false)]
    public class AddOnConnector : BaseConnector
    {
        private readonly ISessionAddOn _addOn;

        public AddOnConnector(ISessionAddOn sessionAddOn)
        {
            _addOn = sessionAddOn;
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {

            // Add-ons that implement ISessionAddOn3 receive the whole connection and supply a
            // result ID. Other add-ons receive only the add-on properties and return just a
            // process.
            if (_addOn is ISessionAddOn3)
            {
                ExternalConnectionAddOnResult exResult = (_addOn as ISessionAddOn3).ConnectExternal(connection.AddOn.Properties, connection);
                // A null result from the add-on means nothing was opened, so no ConnectionResult
                // is built.
                if (exResult == null)
                {
                    return null;
                }
                return new ConnectionResult(exResult.ResultID, ConnectionType.AddOn, connection.ConnectionSubType, connection, openConnectionMode, exResult.Process);
            }
            else
            {
                Process process = _addOn.ConnectExternal(connection.AddOn.Properties);
                return new ConnectionResult(ConnectionType.AddOn, connection.ConnectionSubType, connection, openConnectionMode, process);
            }
        }
    }
}
