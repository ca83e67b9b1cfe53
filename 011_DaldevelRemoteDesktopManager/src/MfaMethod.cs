namespace Daldevel.RemoteDesktopManager
{
    public enum MfaMethod
    {
        None,
        AppSmsCode,
        Authenticator,
        Cancel,
        DeviceApproval,
        DuoWeb,
        Email,
        EmailCode,
        Fido2Webauthn,
        MicrosoftTokenTimeBasedOtp,
        OneDuo,
        RecoveryCode,
        YubicoHardwareTokenTimeBasedOtp,
        Yubikey,
    }
}
