/*
 * Runs a play list entry by passing its list of connections to the play list manager and wraps the
 * outcome in a play list connection result, or returns null on failure.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(PlayListConnectionTypeDescriptor), false)]
    public class PlayListConnector : BaseConnector
    {
        #region Base Class Override

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            try
            {
                // The run-as-admin flag is true only when the open mode is RunAsAdmin.
                PlayListManager.ExecutePlayList(connection.PlayList.ConnectionPlayList, openConnectionMode == OpenConnectionMode.RunAsAdmin);
                return new RemoteDesktopManager.Business.Connectors.Results.ConnectionResult(ConnectionType.PlayList, connection, openConnectionMode, null);
            }
            catch (Exception ex)
            {
                // Any exception is logged at info level and turns into a null result instead of
                // propagating.
                LogManager.LogInfo(ex.ToString());
                return null;
            }
        }

        #endregion
    }
}
