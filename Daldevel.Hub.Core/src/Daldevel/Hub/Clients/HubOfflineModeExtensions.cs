/*
 * Maps each of the four named HubOfflineMode values to the RemoteDesktopManager OfflineMode of the
 * same name.
 */
using Daldevel.RemoteDesktopManager;
using OfflineMode = Daldevel.RemoteDesktopManager.OfflineMode;

namespace Daldevel.Hub.Clients;

public static class HubOfflineModeExtensions
{
    public static OfflineMode ToRDMOfflineMode(this HubOfflineMode hubOfflineMode)
    {
        switch(hubOfflineMode)
        {
            case HubOfflineMode.Disabled:
                return OfflineMode.Disabled;
            case HubOfflineMode.Enabled:
                return OfflineMode.Enabled;
            case HubOfflineMode.AutoDetect:
                return OfflineMode.AutoDetect;
            case HubOfflineMode.Forced:
                return OfflineMode.Forced;
            default:
                // Any other value, such as an undefined cast integer, falls back to Disabled
                // instead of throwing.
                return OfflineMode.Disabled;
        }
    }
}
