using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// VPNManager.IsExcludedType as the add-entry windows call it: a VPN kind is left out by the same
    /// rules as the entry kinds (ConnectionManager.IsExcludedType); IsSupported as the dashboards call it.
    /// </summary>
    internal static class VPNManagerCallForms
    {
        extension(VPNManager)
        {
            internal static bool IsExcludedType(IConnectionTypeDescriptor descriptor, ConnectionEngine engine = null) => ConnectionManager.IsExcludedType(descriptor, engine);

            internal static bool IsExcludedType(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) => ConnectionManager.IsExcludedType(descriptor, engine);

            /// <summary>
            /// Whether the entry's VPN kind is supported: its descriptor is found and supported.
            /// The descriptor's check takes no engine, so the engine-first form does not hand it on.
            /// </summary>
            internal static bool IsSupported(VPNConnection vpn) => VPNManager.Find(vpn.Application, vpn.ApplicationSubType)?.IsSupported ?? false;

            internal static bool IsSupported(ConnectionEngine engine, VPNConnection vpn) => VPNManager.IsSupported(vpn);

            /// <summary>
            /// Keeps the gateway mode the entry's gateway page chose on its terminal settings.
            /// </summary>
            internal static void SetCurrentSSHGatewayMode(Connection connection, SSHGatewayMode mode) => connection.Terminal.SSHGatewayMode = mode;
        }
    }
}
