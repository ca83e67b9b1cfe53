/*
 * Exposes fixed names for Administration and PamVault and builds the URI that opens a connection,
 * leaving that URI's format to NavigationInternalManager.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services;


public class NavigationInternalService : INavigationInternalService
{
    public string Administration => "Administration";
    public string ServiceName => "NavigationInternalService";
    public string PamVault { get; } = "PamVault";

    public string GenerateOpenConnectionUri(ConnectionEngine engine, Connection connection)
    {
        return NavigationInternalManager.GenerateOpenConnectionUri(engine, connection);
    }
}
