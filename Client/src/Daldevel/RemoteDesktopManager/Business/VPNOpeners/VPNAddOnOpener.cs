/*
 * Adapts a VPN add-on to the VPNOpener contract. The add-on given to the constructor receives the
 * properties stored in the entry's VPN add-on settings for both opening and closing. Open converts
 * the add-on's result into a VpnResult that passes the entry as both connection arguments, and
 * returns null when the add-on returns null. ApplicationSubType is the add-on's ID as a string.
 */
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Managers;

using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using RemoteDesktopManager.AddOn;
using Client;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(AddOnVPNTypeDescriptor))]
	public class VPNAddOnOpener : VPNOpener
	{
        public VPNAddOnOpener(IVPNAddOn vpnAddOn)
        {
            AddOn = vpnAddOn;
        }

        public IVPNAddOn AddOn { get; private set; }

		public override VPNApplication Application
		{
			get { return VPNApplication.AddOn; }
		}
        public override string ApplicationSubType
		{
			get 
            {
                return AddOn.AddOnID.ToString();
			}
		}

        public override bool Close(string vpnName, Connection vpn)
		{
            return AddOn.Close(vpnName, vpn.VPN.AddOn.Properties);
		}

        public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
        {
            var result = AddOn.Open(vpn.VPN.AddOn.Properties);

            if (result == null)
                return null;

            return new VpnResult(vpn, vpn, result.VPNName, result.IsOpened, result.Process, VPNApplication.AddOn, vpn.VPN.ApplicationSubType, false); 
        }
    }
}
