/*
 * Enumerates the two passcode types a caller can choose between.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum DashlanePasscodeType
    {
        Google,
        Email
    }
}
