/*
 * Converts vault types between the hub and RemoteDesktopManager enums and tells whether a hub
 * vault type counts as shared.
 */
using Daldevel.RemoteDesktopManager;

namespace Daldevel.Hub.Clients;

public static class HubVaultTypeExtensions
{
    /// <summary>
    /// SharedPending is not counted as shared here, although it converts to a cloud vault below.
    /// </summary>
    public static bool IsShared(this HubVaultType vaultType) => vaultType == HubVaultType.SharedCloud || vaultType == HubVaultType.SharedTenant;

    public static HubVaultType ToHubVaultType(this VaultType vaultType) => vaultType switch
    {
        VaultType.Local => HubVaultType.Personal,
        VaultType.Cloud => HubVaultType.SharedCloud,
        VaultType.Shared => HubVaultType.SharedTenant,
        _ => throw new ArgumentOutOfRangeException()
    };

    /// <summary>
    /// SharedPending and SharedCloud both become Cloud, so Cloud read back through ToHubVaultType
    /// always yields SharedCloud and the pending state is lost.
    /// </summary>
    public static VaultType ToRDMVaultType(this HubVaultType vaultType) => vaultType switch
    {
        HubVaultType.Personal => VaultType.Local,
        HubVaultType.SharedCloud => VaultType.Cloud,
        HubVaultType.SharedPending => VaultType.Cloud,
        HubVaultType.SharedTenant => VaultType.Shared,
        _ => throw new ArgumentOutOfRangeException()
    };
}
