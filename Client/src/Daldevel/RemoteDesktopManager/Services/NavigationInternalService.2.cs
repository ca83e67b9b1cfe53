/*
 * Implements INavigationInternalService with two fixed section names and one method that asks
 * NavigationInternalManager to build a connection's open URI; no state is kept.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    public class NavigationInternalService : INavigationInternalService
    {
        public string Administration => "Administration";
        public string ServiceName => nameof(NavigationInternalService);
        public string PamVault => "PamVault";

        public string GenerateOpenConnectionUri(Connection connection)
        {
            return NavigationInternalManager.GenerateOpenConnectionUri(connection);
        }
    }
}
