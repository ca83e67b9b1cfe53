/*
 * A ConnectionResult subtype that adds no state or behaviour: its constructor hands all five
 * arguments unchanged to the base constructor, so these results differ from others only by their
 * type.
 */
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Results
{
    public class CustomConnectionResult : ConnectionResult
    {
        public CustomConnectionResult(ConnectionType connectionType, Connection connection, OpenConnectionMode openConnection, Process process, IBusinessSessionRecordingParameters businessSessionRecordingParameters) : base(connectionType, connection, openConnection, process, businessSessionRecordingParameters)
        {

        }
    }
}
