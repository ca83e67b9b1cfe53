namespace Daldevel.RemoteDesktopManager
{
    public enum OTPCombineMode
    {
        None,
        AfterConnectionPassword,
        AfterConnectionUsername,
        BeforeConnectionPassword,
        BeforeConnectionUsername,
        BeforePassword,
        Digit,
        Inherit,
        Inherited,
        KeepLast,
        Off,
        Push,
        Session,
        SessionSpecific,
        SessionSpecificAndEntrySpecific,
        SessionSpecificOnly,
    }
}
