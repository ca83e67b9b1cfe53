namespace Daldevel.RemoteDesktopManager
{
    public enum OpenVPNTwoFactorAuthenticatorType
    {
        Off,
        None,
        OTP,
        Soft,
    }
}
