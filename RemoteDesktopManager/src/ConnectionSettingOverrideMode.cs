/*
 * Declares five override modes, from None (0) to LocalUser (4).
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [SharedModel]
    public enum ConnectionSettingOverrideMode
    {
        None,
        Local,
        User,
        Both,
        LocalUser,
    }
}
