/*
 * Describes a gateway tunnel connection type to the base descriptor: it takes no credentials, runs
 * embedded or external, offers a pre-connect step and sits in the VPN category.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
  public class DaldevelGatewayTunnelConnectionTypeDescriptor : ConnectionTypeDescriptor
  {
    public DaldevelGatewayTunnelConnectionTypeDescriptor()
      : base(BusinessResources.ConnectionType_DaldevelGatewayTunnel, ConnectionType.DaldevelGatewayTunnel, SvgNames.DaldevelGateway)
    {
      SupportCredentials = false;
      SupportEmbedded = true;
      SupportExternal = true;
      SupportPreConnect = true;
      ConnectionCategory = ConnectionCategory.VPN;
    }

    public override string[] Keywords => new string[] { "GATEWAY", "TUNNEL" };

    /// <summary>
    /// Returns true for every connection passed, without inspecting it.
    /// </summary>
    public override bool SupportLinkableVPNDaldevelGatewayTunnel(Connection connection)
    {
      return true;
    }
  }
}
