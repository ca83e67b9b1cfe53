/*
 * Attaches to a tunnel process started elsewhere, using the process id stored on the connection,
 * and wraps it in a gateway-tunnel result. No process is started here.
 */
using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Business.Connectors;

[ConnectorForConnectionTypeDescriptor(typeof(DaldevelGatewayTunnelConnectionTypeDescriptor), false)]
public class DaldevelGatewayTunnelConnector : BaseConnector
{
    public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
    {
        var jetsocatPid = connection.Jetsocat?.Pid;

        if (jetsocatPid != null)
        {
            try
            {
                // A pid that no longer names a running process makes GetProcessById throw. The
                // error is logged, and the user sees the same tunnel failure message as when no
                // pid is stored.
                var jetsocatProcess = Process.GetProcessById((int)jetsocatPid);

                return new ConnectionResult(ConnectionType.RDGatewayTunnel, connection, openConnectionMode, jetsocatProcess, BusinessSessionRecordingParameters.Get());
            }
            catch (Exception e)
            {
                LogManager.LogInfo(e.ToString());
            }
        }

        UIManager.ShowErrorMessage(MsgResources.UnableToStartTheTunnel);
        return null;
    }
}
