namespace Daldevel.RemoteDesktopManager
{
    public enum PasswordManagerAccessTwoFactorMode
    {
        Authenticator,
        Duo,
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
        Yubikey,
        YubiKeyOtp,
        YubiKey = Yubikey,
        DUO = Duo,
        YUBIKEY = Yubikey,
    }
}
