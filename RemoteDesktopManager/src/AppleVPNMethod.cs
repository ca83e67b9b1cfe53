/*
 * Apple VPN methods, numbered implicitly from AppleScript (0) to ApiManager (4).
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum AppleVPNMethod
    {
        AppleScript,
        Terminal,
        ApplePrivateAPI,
        Prompt,
        ApiManager,
    }
}
