using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The entry store of one data source as the data sources and migrations see it.
    /// </summary>
    public interface IConnectionEngine
    {
        bool ConnectionIDExists(Guid id);

        void SaveConnection(Connection connection, Connection original);
    }
}
