namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The kind of default permission sets generated for a list (PermissionSetManager.GenerateDefaultPermissionSets).
    /// </summary>
    public enum PermissionSetType
    {
        AllowAll,
        Password,
        Vault,
    }
}
