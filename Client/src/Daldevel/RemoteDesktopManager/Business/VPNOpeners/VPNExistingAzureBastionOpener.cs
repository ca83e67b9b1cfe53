/*
 * Opens an Azure Bastion VPN entry by reusing an already known connection instead of creating one.
 * GetExistingConnection finds it either by a stored session ID or by a private vault search,
 * depending on the entry's source mode. When one is found, Open passes a copy of it to DoOpen.
 * When none is found, it runs the base opener and returns a result without a connection.
 */
using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners;

[OpenerForVPNTypeDescriptor(typeof(ExistingAzureBastionVPNTypeDescriptor))]
public class VPNExistingAzureBastionOpener : VPNAzureBastionOpener
{
	public override VPNApplication Application => VPNApplication.ExistingAzureBastion;

    public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
    {
        Connection connectedConnection;

        // When nothing is found, the base Open result is discarded. The caller gets a VpnResult
        // with a null first argument, an empty name and false.
        if ((connectedConnection = GetExistingConnection(vpn)) == null)
        {
            base.Open(vpn, parameter);

            return new VpnResult(null, vpn, "", false, null, Application, this.ApplicationSubType);
        }

        connectedConnection = connectedConnection.Copy();
        return DoOpen(vpn, connectedConnection);
    }

    /// <summary>
    /// A null vpn gives null. PreviousSession, PreviousSessionSuspendOld and any unlisted mode all
    /// look up ExistingSessionID and give null when it is empty. NamedAccount searches the private
    /// vault with this opener's Application.
    /// </summary>
    protected virtual Connection GetExistingConnection(Connection vpn)
    {
        if (vpn == null)
            return null;

        switch (vpn.VPN.ExistingSessionSourceMode)
        {
            case ExistingSessionSourceMode.PreviousSession:
            case ExistingSessionSourceMode.PreviousSessionSuspendOld:
            default:
                if (string.IsNullOrEmpty(vpn.VPN.ExistingSessionID))
                    return null;
                return EngineCurrencyManager.DataSourceEngine.FindConnection(vpn.VPN.ExistingSessionID);
            case ExistingSessionSourceMode.NamedAccount:
                return PrivateConnectionManager.GetConnectionByName(vpn,
                    new PrivateVaultSearchParameter() {
                        SearchString = vpn.VPN.ExistingSessionUserVaultSearchString,
                        VPNApplication = Application});

		}
    }
}
