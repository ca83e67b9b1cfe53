namespace Daldevel.RemoteDesktopManager
{
    public enum TwoFactorPushAction
    {
        None,
        DuoPush,
        DuoSms,
        DuoTextMessage,
        DuoVoiceCall,
        Email,
        KeeperDNA,
        KeeperDna,
        SecurityKey,
        Sms,
        TextMessage,
        WebAuthN,
    }
}
