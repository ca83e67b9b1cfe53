using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ConnectionManager
    {
        /// <summary>The entry of that ID in the current data source, or null.</summary>
        public static Connection FindConnectionByID(Guid connectionId)
        {
            return EngineCurrencyManager.DataSourceEngine.FindConnection(connectionId);
        }
    }
}
