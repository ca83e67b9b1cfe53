/*
 * Names three addon connection kinds, valued 0 to 2 in declaration order.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public enum AddonConnectionType
    {
        AzureBlobStorageExplorer,
        AmmyyAdmin,
        AnyDesk
    }
}
