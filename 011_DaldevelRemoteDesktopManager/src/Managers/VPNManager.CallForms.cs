using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// VPNManager.IsExcludedType as the add-entry windows call it: a VPN kind is left out by the same
    /// rules as the entry kinds (ConnectionManager.IsExcludedType).
    /// </summary>
    internal static class VPNManagerCallForms
    {
        extension(VPNManager)
        {
            internal static bool IsExcludedType(IConnectionTypeDescriptor descriptor, ConnectionEngine engine = null) => ConnectionManager.IsExcludedType(descriptor, engine);

            internal static bool IsExcludedType(ConnectionEngine engine, IConnectionTypeDescriptor descriptor) => ConnectionManager.IsExcludedType(descriptor, engine);
        }
    }
}
