/*
 * Login modes; GoOffline and Offline take 3 and 4 after Unlock.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum RDMOLoginMode 
    {
        Default = 0,
        ValidateOfflinePassword = 1,
        Unlock = 2,
        GoOffline,
        Offline,
    }
}
