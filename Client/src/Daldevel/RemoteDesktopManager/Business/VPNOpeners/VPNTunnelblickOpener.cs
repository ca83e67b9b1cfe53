/*
 * Delegates opening and closing of Tunnelblick VPNs to TunnelblickService, identifying each VPN by
 * its TunnelblickConfiguration, which also becomes the VPN name in the result.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(TunnelblickVPNTypeDescriptor))]

    public class VPNTunnelblickOpener : VPNOpener
    {
        
        public VPNTunnelblickOpener()
        {
        }

        public override VPNApplication Application
        {
            get { return VPNApplication.Tunnelblick; }
        }

        public override bool Close(string vpnName, Connection vpn)
        {
            // Passes along the service's bool unchanged as the close outcome.
            return TunnelblickService.Disconnect(vpn.VPN.TunnelblickConfiguration);
        }

        public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
        {
            // The AutofillCredentials and AutofillPassphrase flags are passed with the values, so
            // the service decides whether the user name, password and passphrase are used. The
            // bool from Connect becomes the result's success flag, the only thing that differs
            // between the two branches.
            if (TunnelblickService.Connect(vpn.VPN.TunnelblickConfiguration, vpn.VPN.AutofillCredentials, vpn.VPN.UserName, vpn.VPN.Password, vpn.VPN.AutofillPassphrase, vpn.VPN.Passphrase))
            {
                return new VpnResult(vpn, vpn, vpn.VPN.TunnelblickConfiguration, true, null, this.Application, this.ApplicationSubType);
            }
            else
            {
                return new VpnResult(vpn, vpn, vpn.VPN.TunnelblickConfiguration, false, null, this.Application, this.ApplicationSubType);
            }
        }        
    }
}
