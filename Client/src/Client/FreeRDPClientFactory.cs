/*
 * Picks which FreeRDP client to build for a connection from its application integration mode. When
 * the connection says Default, it falls back to the global RDP option. Only Isolated yields the
 * sandboxed client, and every other mode yields the plain one.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client
{
    public static class FreeRDPClientFactory
    {
        public static BaseFreeRDPClient Create(Connection connection)
        {
            ApplicationIntegrationMode applicationIntegrationMode = connection.ApplicationIntegrationMode;
            if (applicationIntegrationMode == ApplicationIntegrationMode.Default)
            {
                applicationIntegrationMode = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.RDPApplicationIntegrationMode;
            }
            if (applicationIntegrationMode != ApplicationIntegrationMode.Isolated)
            {
                return new FreeRDPClient(connection);
            }
            return new SandboxedFreeRDPClient(connection);
        }
    }
}
