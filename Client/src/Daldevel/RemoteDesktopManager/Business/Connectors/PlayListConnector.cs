/*
 * Runs a stored list of connections through PlayListManager instead of opening a single session. A
 * successful run returns a ConnectionResult of type PlayList with no process attached, while any
 * exception from the run is logged at info level and turned into null.
 */
using System;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.Utils.Native;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(PlayListConnectionTypeDescriptor), false)]
    public class PlayListConnector : BaseConnector
    {
        public PlayListConnector()
        {
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            try
            {
                // Only OpenConnectionMode.RunAsAdmin sets the flag passed to ExecutePlayList;
                // every other mode passes false.
                PlayListManager.ExecutePlayList(connection.PlayList.ConnectionPlayList, openConnectionMode == OpenConnectionMode.RunAsAdmin);
                return new ConnectionResult(ConnectionType.PlayList, connection, openConnectionMode, null);
            }
            catch (Exception ex)
            {
                LogManager.LogInfo(ex.ToString());
                return null;
            }
        }
    }
}
