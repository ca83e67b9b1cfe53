/*
 * Maps a cloud choice to an Az cloud object, works out the resource group and subscription ID for
 * a connection, and decides whether an Azure Bastion setup uses dynamic ports.
 * ResolveAzureResourceInfo reads the connection's own settings first, then walks its inherited
 * groups from the last array entry to the first, stopping once both values are settled.
 * UseDynamicPort finds the VPN type descriptor and takes bastion settings either from the
 * connection itself or from another session named by its ID.
 */
using System.Linq;
using System.Web;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class AzureManager
    {
        /// <summary>
        /// Gets the Az.Accounts Cloud object corresponding to the given AzureCloud enum value.
        /// </summary>
        public static Daldevel.Az.Cloud GetCloud(AzureCloud cloud)
        {
            switch (cloud)
            {
                // International and General both map to the same "AzureCloud" name.
                case AzureCloud.International:
                    return Daldevel.Az.Cloud.GetCloud("AzureCloud");
                case AzureCloud.General:
                    return Daldevel.Az.Cloud.GetCloud("AzureCloud");
                case AzureCloud.China:
                    return Daldevel.Az.Cloud.GetCloud("AzureChinaCloud");
                case AzureCloud.UsGovermentCloud:
                    return Daldevel.Az.Cloud.GetCloud("AzureUSGovernment");
                case AzureCloud.GermanCloud:
                    return Daldevel.Az.Cloud.GetCloud("AzureGermanCloud");
                // Any enum value not listed above falls back to the default cloud.
                default:
                    return Daldevel.Az.Cloud.GetDefaultCloud();
            }
        }

        /// <summary>
        /// Resolves the Azure Resource Info for a connection, by combining info from the connection and those inherited from groups.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.Business.AzureResourceInfo ResolveAzureResourceInfo(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            // These flags are shared with the local function below; once one is set, later sources
            // can no longer change that value, so the first source that settles a value wins.
            bool resolvedSubscription = false;
            bool resolvedResourceGroup = false;

            Business.AzureResourceInfo result = new Business.AzureResourceInfo();

            // Inherit leaves a value unsettled so a later source decides it; Inline stores the
            // value after variable replacement; any other mode settles it without assigning
            // anything.
            void ResolveResourceInfo(Business.AzureResourceInfo azureResourceInfo, Business.Connection connectionValue)
            {
                // A missing info object settles nothing, so the next source is still consulted.
                if (azureResourceInfo == null)
                {
                    return;
                }

                if (resolvedResourceGroup == false)
                {
                    if (azureResourceInfo.ResourceGroupResourceMode == Daldevel.RemoteDesktopManager.AzureResourceMode.Inherit)
                    {

                    }
                    else if (azureResourceInfo.ResourceGroupResourceMode == Daldevel.RemoteDesktopManager.AzureResourceMode.Inline)
                    {
                        result.ResourceGroup = VariableManager.ReplaceVariables(azureResourceInfo.ResourceGroup, connectionValue, 0);
                        resolvedResourceGroup = true;
                    }
                    else
                    {
                        // Non-Inline, non-Inherit modes stop inheritance, leaving the value as the
                        // new result object holds it.
                        resolvedResourceGroup = true;
                    }
                }

                if (resolvedSubscription == false)
                {
                    if (azureResourceInfo.SubscriptionIDResourceMode == Daldevel.RemoteDesktopManager.AzureResourceMode.Inherit)
                    {

                    }
                    else if (azureResourceInfo.SubscriptionIDResourceMode == Daldevel.RemoteDesktopManager.AzureResourceMode.Inline)
                    {
                        result.SubscriptionID = VariableManager.ReplaceVariables(azureResourceInfo.SubscriptionID, connectionValue, 0);
                        resolvedSubscription = true;
                    }
                    else
                    {
                        resolvedSubscription = true;
                    }
                }
            }

            // Example: the resource group is Inline and the subscription is Inherit. The group is
            // set and the subscription is still open, so the groups below are searched.
            ResolveResourceInfo(connection.AzureResourceInfo, connection);
            if (resolvedResourceGroup && resolvedSubscription)
            {
                return result;
            }

            var groups = GroupConnectionTypeManager.GetInheritedGroups(connection, true);
            // The loop runs from the last entry to the first, so among groups, the later array
            // entries take precedence.
            for (int i = groups.Length - 1; i > -1; i--)
            {
                var connectionGroup = groups[i];
                // Groups with no VPN settings are skipped.
                if (connectionGroup?.VPN != null)
                {
                    // Variables are replaced against the group, not the original connection.
                    ResolveResourceInfo(new Business.AzureResourceInfo(connectionGroup.VPN), connectionGroup);

                    if (resolvedSubscription && resolvedResourceGroup)
                    {
                        break;
                    }
                }
            }

            // Any value that no source settled stays as the new result object holds it.
            return result;
        }

        /// <summary>
        /// Indicates whether Azure VPN configuration uses dynamic port allocation.
        /// </summary>
        public static bool UseDynamicPort(Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.Business.VPNConnection vpnConnection)
        {

            var vpnTypeDescriptor = VPNManager.Find(vpnConnection.Application, vpnConnection.ApplicationSubType);
            var azureBastion = default(Daldevel.RemoteDesktopManager.Business.AzureBastionConnection);

            if (vpnTypeDescriptor is Business.VPNTypeDescriptors.ExistingAzureBastionVPNTypeDescriptor)
            {
                // An existing-session bastion with no session ID cannot be looked up, so there is
                // no dynamic port.
                if (string.IsNullOrEmpty(vpnConnection.ExistingSessionID))
                {
                    return false;
                }

                // If the session is not found, azureBastion stays null and the method returns
                // false.
                var existingSession = EngineCurrencyManager.DataSourceEngine.FindConnection(vpnConnection.ExistingSessionID);
                azureBastion = existingSession?.AzureBastion;
            }
            else if (vpnTypeDescriptor is Business.VPNTypeDescriptors.AzureBastionVPNTypeDescriptor)
            {
                azureBastion = connection.AzureBastion;
            }

            // Descriptors of any other type leave azureBastion null, so the result is false.
            if (azureBastion == null)
            {
                return false;
            }
            else
            {
                // Only the tunnel-information mode counts as using a dynamic port.
                return azureBastion.VPNMode == AzureBastionVPNMode.ProvideInformationForVPNTunnelCreation;
            }
        }
    }
}
