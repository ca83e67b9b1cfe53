/*
 * Registers the ScreenConnect sync type under its name and icon while marking it both deprecated
 * and removed; it overrides none of the sync behavior.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ScreenConnectSyncDescriptor : SyncTypeDescriptor
    {
        public ScreenConnectSyncDescriptor()
        : base(Properties.BusinessResources.SyncConnectionType_ScreenConnect, SyncConnectionType.ScreenConnect, SvgNames.Sync)
        {
            IsDeprecated = true;
            IsRemoved = true;
        }
    }
}
