/*
 * A service that maps a VPN type descriptor to the VPNOpener that handles it, with a separate
 * method for add-on VPN type descriptors.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Services;

namespace Core
{
    public interface IVPNOpenerFactory : IService
    {
        VPNOpener OpenerForAddOnVPNTypeDescriptor(AddOnVPNTypeDescriptor addOnVPNTypeDescriptor);

        VPNOpener OpenerForVPNTypeDescriptor(VPNTypeDescriptor vpnTypeDescriptor);
    }
}
