/*
 * Switches the application to another data source instead of opening a session: it looks up the
 * data source whose database ID is stored on the entry and selects it by its own ID.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Client;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(DataSourceConnectionTypeDescriptor), false)]
    public class DataSourceConnector : BaseConnector
    {
        #region Base Class Override

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            var ds = DataSourceService.FindDataSourceByDBID(connection.SwitchDataSourceID);
            if (ds != null)
            {
                ActionManager.SelectDataSource(ds.ID);
            }

            // Both paths end here, so this connector always returns null, whether or not a
            // matching data source was found.
            return null;
        }

        #endregion
    }
}
