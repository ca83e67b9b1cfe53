namespace Daldevel.RemoteDesktopManager
{
    public enum RegistrationStatus
    {
        IsRegistered,
        WillExpire,
        Expired,
        SerialNotValid,
        InvalidVerification,
        AlreadyRegistered,
    }
}
