namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// What the generated default permission sets are offered for: entries of every kind, password
    /// entries, or vaults.
    /// </summary>
    public enum PermissionSetType
    {
        AllowAll,
        Password,
        Vault,
    }
}
