
namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How the MFA need to be use
    /// </summary>
    public enum AzureMFANotificationType
    {
        None,
        Apns,
        Bps,
        Gcm,
        Mpns
    }

    /// <summary>
    /// Azure code to push result
    /// </summary>
    [SharedModel]
    public enum AzureMFAMode
    {
        /// <summary>
        /// Channel used to send the verification code.
        /// </summary>
        Sms,
        PhoneCall,
        Text,
        OneWayVoiceOffice,
        ServiceComponent,
        PrivilegedAuthentication,
    }
}
