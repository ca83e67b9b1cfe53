/*
 * Asks Kernel.SupportService whether a connection type descriptor is supported and whether it has
 * add support.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    static class SupportManager
    {
        internal static bool IsSupported(IConnectionTypeDescriptor descriptor) => Kernel.SupportService.IsSupported(descriptor);

        internal static bool IsAddSupport(IConnectionTypeDescriptor descriptor) => Kernel.SupportService.IsAddSupport(descriptor);
    }
}
