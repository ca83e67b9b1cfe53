/*
 * Switches the active data source instead of opening a session. Connect looks up
 * SwitchDataSourceID by database id and selects the match through ActionManager.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(DataSourceConnectionTypeDescriptor), false)]
    public class DataSourceConnector : BaseConnector
    {
        public DataSourceConnector()
        {
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            var dataSource = DataSourceService.FindDataSourceByDBID(connection.SwitchDataSourceID);
            if (dataSource != null)
                ActionManager.SelectDataSource(dataSource.ID);
            // The result is null whether or not a data source was found, so no ConnectionResult is
            // ever produced for this type.
            return null;
        }
    }
}
