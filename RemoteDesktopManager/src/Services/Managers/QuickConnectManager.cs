using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services.Managers
{
    /// <summary>
    /// Quick connect from the views: hands the parameter on to the registered quick connect service.
    /// </summary>
    public static class QuickConnectManager
    {
        public static bool QuickConnect(QuickConnectParameter parameter)
        {
            return Kernel.QuickConnectService.QuickConnect(parameter);
        }

        public static bool QuickConnect(ConnectionEngine engine, QuickConnectParameter parameter)
        {
            return QuickConnect(parameter);
        }

        /// <summary>
        /// A token of the data source's gateway for the entry (the gateway its VPN names); null when the data source gives none.
        /// </summary>
        public static DaldevelGatewayToken GetGatewayAccessToken(ConnectionEngine engine, Connection connection, Guid gatewayId)
        {
            return engine.DataSource.DaldevelGateway.GenerateToken(connection, null).token;
        }
    }
}
