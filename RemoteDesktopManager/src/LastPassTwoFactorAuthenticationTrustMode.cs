namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Whether LastPass is asked to trust this device after a two-factor sign-in. The first commit names no
    /// value of it, so only the default stands here.
    /// </summary>
    public enum LastPassTwoFactorAuthenticationTrustMode
    {
        Default,
    }
}
