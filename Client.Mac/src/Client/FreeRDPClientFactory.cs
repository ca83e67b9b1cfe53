/*
 * Picks the RDP client for a connection. The connection's own integration mode wins unless it is
 * Default, in which case the global option decides.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Managers = Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    public static class FreeRDPClientFactory
    {
        public static BaseFreeRDPClient Create(Connection connection)
        {
            var appIntegrationMode = connection.ApplicationIntegrationMode == ApplicationIntegrationMode.Default ?
                Managers.OptionManager.Options.RDPApplicationIntegrationMode :
                connection.ApplicationIntegrationMode;

            switch (appIntegrationMode)
            {
                case ApplicationIntegrationMode.FreeRDP:
                    return new FreeRDPClient(connection);
                case ApplicationIntegrationMode.Sandboxed:
                    return new SandboxedFreeRDPClient(connection);
                // Every mode other than Sandboxed gets FreeRDPClient, including a global option
                // that is itself still Default.
                default:
                    return new FreeRDPClient(connection);
            }
        }
    }
}
