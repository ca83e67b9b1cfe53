/*
 * Attaches to a tunnel process that is already running. When the connection records a Jetsocat
 * process ID, that process is looked up and wrapped in a DaldevelGatewayTunnel ConnectionResult;
 * otherwise an error is shown and null is returned.
 */
using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Client;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(DaldevelGatewayTunnelConnectionTypeDescriptor), false)]
    public class DaldevelGatewayTunnelConnector : BaseConnector
    {
        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            if (connection.Jetsocat?.Pid is int pid)
            {
                try
                {
                    // GetProcessById throws when no process has that ID, for example after the
                    // tunnel has exited; the exception is logged and control falls through to the
                    // error message.
                    Process process = Process.GetProcessById(pid);
                    return new ConnectionResult(ConnectionType.DaldevelGatewayTunnel, connection, openConnectionMode, process, BusinessSessionRecordingParameters.Get());
                }
                catch(Exception ex)
                {
                    LogManager.LogInfo(ex.ToString());
                    // proc does not exists, we will proceed as normal
                }
            }

            UIManager.ShowErrorMessage(MsgResources.UnableToStartTheTunnel);
            return null;
        }
    }
}
