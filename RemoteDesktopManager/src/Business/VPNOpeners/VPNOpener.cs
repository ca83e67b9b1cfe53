/*
 * Base for VPN launchers, which name their application, open a connection into a VpnResult and
 * close one by name. The subtype is empty unless overridden.
 */
namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    public abstract class VPNOpener
    {
        public abstract VPNApplication Application { get; }

        public virtual string ApplicationSubType { get => string.Empty; }

        public abstract bool Close(string vpnName, Connection vpn);

        public abstract VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null);
    }
}
