/*
 * Adds nothing to DaldevelOnlineDriveConnectionDataSource; it differs only by type.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class PrivateVaultDaldevelOnlineDriveConnectionDataSource : DaldevelOnlineDriveConnectionDataSource
    {
    }
}
