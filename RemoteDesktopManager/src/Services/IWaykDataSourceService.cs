/*
 * Declares a service for Wayk data sources. Connect takes the data source itself. The other calls
 * identify it by its Guid to list, save, delete or validate connections, or to disconnect.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IWaykDataSourceService : IService
    {
        bool Connect(WaykConnectionDataSource dataSource);

        bool DeleteConnection(Guid dataSourceID, Guid connectionId);

        void Disconnect(Guid dataSourceID);

        Connection[] GetConnections(Guid dataSourceID);

        bool SaveConnection(Guid dataSourceID, Connection toSave);

        /// <summary>
        /// Any explanation of the validation result comes back through message.
        /// </summary>
        bool ValidateConnection(Guid dataSourceID, Connection connection, out string message);
    }
}
