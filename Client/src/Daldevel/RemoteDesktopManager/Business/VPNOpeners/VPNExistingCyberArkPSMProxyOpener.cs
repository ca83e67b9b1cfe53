/*
 * Registers this opener for its descriptor and only reports ExistingCyberArkPSMProxy as its
 * Application. All opening and closing comes from VPNExistingSessionOpener.
 */
using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners;

[OpenerForVPNTypeDescriptor(typeof(ExistingCyberArkPSMProxyVPNTypeDescriptor))]
public class VPNExistingCyberArkPSMProxyOpener : VPNExistingSessionOpener
{
	public override VPNApplication Application => VPNApplication.ExistingCyberArkPSMProxy;

}
