/*
 * Extends the secured RDP client settings with int keyboard hook and audio redirection modes.
 */
namespace Core
{
    public interface IMsRdpClientSecuredSettings : IMsTscSecuredSettings
    {
        int KeyboardHookMode { get; set; }
        int AudioRedirectionMode { get; set; }
    }
}
