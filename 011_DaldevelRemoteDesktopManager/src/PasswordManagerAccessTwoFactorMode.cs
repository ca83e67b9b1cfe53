namespace Daldevel.RemoteDesktopManager
{
    public enum PasswordManagerAccessTwoFactorMode
    {
        Authenticator,
        Duo,
        DUO,
        DuoSecurityOTP,
        Email,
        EmailToken,
        GOOGLE_AUTHENTICATOR,
        GoogleAuthenticator,
        GoogleAuthenticatorOTP,
        MICROSOFT_AUTHENTICATOR,
        MicrosoftAuthenticator,
        MicrosoftOTP,
        OUTOFBAND_EMAIL,
        YubiKey,
        YUBIKEY,
        Yubikey,
        YubiKeyOtp,
    }
}
